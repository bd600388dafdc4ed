/*
 * Tracks which units a light reveals. Units entering its 2D trigger go into a visible or an
 * invisible list, based on ownership, hiding, cloaking, obscuring and whether the light is on;
 * visible units are told this light lights them. FixedUpdate runs the countdown for timed lights,
 * fades them, and re-sorts both lists every physics step. Initialize must run first, because it
 * creates the lists, caches the renderer and sets the sweep bounds; TurnOn and TurnOff then switch
 * the light.
 */
using UnityEngine;
using System.Collections.Generic;

public class LightController : MonoBehaviour {

    [SerializeField] private LightType _lightType;
    [SerializeField] private IlluminationType _illuminationType;
    [SerializeField] private bool _canOpponentSeeLight;

    private ShipController shipController;
    private MatchStateController matchStateController;

    private float lightWidth;
    private float minX;
    private float maxX;
    /// <summary>
    /// Vertical clamp range: minY takes the last lane offset and maxY the first, each shifted down
    /// by 0.3, the same shift StartSweeping applies, so a sweep start lands on a lane inside the
    /// range.
    /// </summary>
    private float minY = GameConstants.LANE_Y_OFFSETS[GameConstants.LANE_Y_OFFSETS.Length-1] - 0.3f;
    private float maxY = GameConstants.LANE_Y_OFFSETS[0] - 0.3f;

    private bool isSweepUp;

    private UnitController trackingObj;

    /// <summary>
    /// Remaining on-time; -1 means no countdown, which FixedUpdate detects with its &gt; -0.99
    /// test.
    /// </summary>
    private float lightDurationTimer;
    private float lightDuration;
    private bool isDestroyWhenOff;
    private bool isFadeOut;

    private List<UnitController> visibleToMeList;
    private List<UnitController> invisibleToMeList;

    private SpriteRenderer lightAreaRenderer;

    private bool isServer;

    public LightType lightType { get { return _lightType; } }
    public IlluminationType illuminationType { get { return _illuminationType; } }
    public bool canOpponentSeeLight { get { return _canOpponentSeeLight; } }

    public int id { get; protected set; }
    public int shipID { get; protected set; }

    public bool isSweeping { get; protected set; }
    public bool isOn { get; private set; }

    public string idString { get { return lightType + "(" + shipID + ":" + id + ")"; } }

	public void Initialize(ShipController _shipController, MatchStateController _matchStateController, int _id, int _shipID, bool _isServer)
    {
        this.id = _id;
        this.shipID = _shipID;
        shipController = _shipController;
        matchStateController = _matchStateController;
        this.isSweeping = false;

        trackingObj = null;

        visibleToMeList = new List<UnitController>();
        invisibleToMeList = new List<UnitController>();

        lightAreaRenderer = this.GetComponent<SpriteRenderer>();

        this.lightDurationTimer = -1.0f;
        this.isDestroyWhenOff = false;
        this.isFadeOut = false;
        this.isServer = _isServer;

        lightWidth = this.GetComponent<BoxCollider2D>().size.x;

        // Set the boundaries where the light will sweep
        if (shipID == 0)
        {
            // Ship 0 sweeps the left half (x from -4.986 to 0) and any other shipID the right
            // half, each inset by half the collider width so the whole light stays inside; with
            // width 1, ship 0 gets minX -4.486 and maxX -0.5.
            minX = -4.986f + 0.5f * lightWidth;
            maxX = 0.0f - 0.5f * lightWidth;

            isSweepUp = false;
        }
        else
        {
            minX = 0.0f + 0.5f * lightWidth;
            maxX = 4.986f - 0.5f * lightWidth;
            
            isSweepUp = true;
        }

        // Forcing isOn true lets TurnOff pass its guard, hiding the sprite and resetting the
        // timer; isDestroyWhenOff is already false, so nothing is destroyed here.
        this.isOn = true;
        TurnOff();
	}

    void OnDestroy()
    {
        shipController = null;
    }

    private bool IsVisibleToMe(UnitController targetUnitController)
    {
        // If the target unit is someone else's (or the light shines on both sides, or it has no owner), it's visible to me
        // Also only visible if it is NOT hiding or cloaked and it's light is on
        return (((shipID == -1 || (shipID != targetUnitController.shipID || (shipID == targetUnitController.shipID && this.illuminationType == IlluminationType.BothSides))) && (targetUnitController.status != UnitStatus.Hiding && !targetUnitController.isCloaked && !targetUnitController.isObscured)) && this.isOn);
    }

    void FixedUpdate()
    {
        if (lightDurationTimer > -(0.99f))
        {
            // Turns off once less than half a step remains, e.g. with a 0.02 s step, 0.009 s left
            // turns it off now.
            if (lightDurationTimer < Time.deltaTime * 0.5f)
            {
                TurnOff();
            }
            else
            {
                lightDurationTimer -= Time.deltaTime;

                if (isFadeOut)
                {
                    // Fade out at the end of duration
                    float alpha = ((lightDurationTimer / lightDuration) + 0.2f);
                    // Alpha runs from 1.2 down toward 0.2 as the timer drains; with duration 2 and
                    // 1 second left it is 0.7. TurnOff restores full white.
                    lightAreaRenderer.color = new Color(1.0f, 1.0f, 1.0f, alpha);
                }
            }
        }

        // Walks backward so removing index i leaves unvisited indices unchanged; entries for
        // destroyed units compare equal to null and are dropped.
        for (int i = visibleToMeList.Count - 1; i >= 0; i--)
        {
            if (visibleToMeList[i] == null || visibleToMeList[i].gameObject == null)
            {
                visibleToMeList.RemoveAt(i);
                continue;
            }
            
            // A unit that stops qualifying, for example by hiding or because the light went off,
            // moves to the invisible list and is no longer lit, but stays tracked while inside the
            // collider.
            if (!IsVisibleToMe(visibleToMeList[i]))
            {
                invisibleToMeList.Add(visibleToMeList[i]);
                visibleToMeList[i].RemoveFromLitByList(this);
                RemoveFromVisibleToMeList(visibleToMeList[i]); 
            }
        }

        for (int i = invisibleToMeList.Count - 1; i >= 0; i--)
        {
            if (invisibleToMeList[i] == null || invisibleToMeList[i].gameObject == null)
            {
                invisibleToMeList.RemoveAt(i);
                continue;
            }

            // Promotes units that now qualify, for example after the light is turned on again, so
            // switching a light needs no new trigger events.
            if (IsVisibleToMe(invisibleToMeList[i]))
            {
                AddToVisibleToMeList(invisibleToMeList[i]);
                invisibleToMeList[i].AddToLitByList(this);
                invisibleToMeList.RemoveAt(i);
            }
        }
    }

    public void TurnOff()
    {
        if (!isOn)
        {
            return;
        }

        // Guarded by isOn, so repeated calls do nothing; resetting the timer to -1 stops the
        // FixedUpdate countdown.
        trackingObj = null;

        lightAreaRenderer.color = Color.white;
        lightAreaRenderer.enabled = false;
        isOn = false;

        lightDurationTimer = -1.0f;

        if (isDestroyWhenOff)
        {
            Destroy(gameObject);
        }
    }

    public void TurnOn(float _duration = -1.0f, bool _isDestroyWhenOff = false, bool _isFadeOut = false)
    {
        if (isOn)
        {
            return;
        }

        // A negative duration (default -1) keeps the light on until TurnOff; a positive one counts
        // down in FixedUpdate.
        this.lightDurationTimer = _duration;
        this.lightDuration = _duration;
        this.isDestroyWhenOff = _isDestroyWhenOff;
        this.isFadeOut = _isFadeOut;

        // Show the sprite on the host or client that the light belongs to
        //
        // If the light can be seen by the opponent ie. can be shown on server then
        // we should show it on the server as well
        if (canOpponentSeeLight ||  isServer || (shipID == 0) || (shipID == -1))
        {
            // An InvisibleLight never shows its sprite but still counts as on, so IsVisibleToMe
            // reveals units under it.
            if (lightType != LightType.InvisibleLight)
                lightAreaRenderer.enabled = true;
        }


        isOn = true;
    }

    Vector3 ClampPos3D(float posX, float posY)
    {
        float x = Mathf.Clamp(posX, minX, maxX);
        float y = Mathf.Clamp(posY, minY, maxY);

        return new Vector3(x, y, 0);
    }


    public void StartLight()
    {
        if ((lightType == LightType.FloodLight) || (lightType == LightType.InvisibleLight))
        {
            TurnOn();
        }

    }

    void StartSweepingClosestLane()
    {
        int closestLaneID = -1;
        float distanceY = 0.0f;

        for (int i = 0; i < GameConstants.LANE_Y_OFFSETS.Length; i++)
        {
            float currDistanceY = Mathf.Abs(this.transform.position.y - (GameConstants.LANE_Y_OFFSETS[i] - 0.3f));

            // Picks the lane whose offset, shifted by 0.3, is nearest in y; the strict < keeps the
            // first lane on ties.
            if ((closestLaneID < 0) || (currDistanceY < distanceY))
            {
                closestLaneID = i;
                distanceY = currDistanceY;
            }
        }

        // If the spotlight is starting at the first or last lane, it can only sweep up or down respectively
        if (closestLaneID == 0)
        {
            StartSweeping(closestLaneID, false);
        }
        else if (closestLaneID == (GameConstants.LANE_Y_OFFSETS.Length - 1))
        {
            StartSweeping(closestLaneID, true);
        }
        else
        {
            StartSweeping(closestLaneID, isSweepUp);
        }
    }

    public void StartSweeping(int startingLaneID, bool _isSweepUp)
    {
        // Ship 0 starts at its left bound and other ships at their right bound, at the lane's
        // height clamped into range.
        float startX = (shipID == 0) ? minX : maxX;
        this.transform.position = ClampPos3D(startX, GameConstants.LANE_Y_OFFSETS[startingLaneID] - 0.3f);

        this.isSweepUp = _isSweepUp;

        this.isSweeping = true;
    }

    public void AddToVisibleToMeList(UnitController _targetObj)
    {
        Debug.Log(idString + " adding " + _targetObj + " to VisibleToMeList");

        if (!this.visibleToMeList.Contains(_targetObj))
        {
            this.visibleToMeList.Add(_targetObj);
        }
    }

    public void RemoveFromVisibleToMeList(UnitController _targetObj)
    {
        if (this.visibleToMeList.Contains(_targetObj))
        {
            this.visibleToMeList.Remove(_targetObj);
        }
    }

    public int VisibleToMeListCount()
    {
        return this.visibleToMeList.Count;
    }


    public void StartTrackingOpponent()
    {
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Only objects with a UnitController are tracked; a unit entering while not visible is
        // still kept so FixedUpdate can promote it later.
        UnitController otherUnitController = other.gameObject.GetComponent<UnitController>();
        if (otherUnitController)
        {
            if (IsVisibleToMe(otherUnitController))
            {
                AddToVisibleToMeList(otherUnitController);
                otherUnitController.AddToLitByList(this);
            }
            else
            {
                invisibleToMeList.Add(otherUnitController);
            }
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        UnitController otherUnitController = other.gameObject.GetComponent<UnitController>();
        if (otherUnitController)
        {
            // Leaving the collider clears the unit from both lists and from its lit-by list,
            // whatever state it was in.
            otherUnitController.RemoveFromLitByList(this);
            RemoveFromVisibleToMeList(otherUnitController);
            invisibleToMeList.Remove(otherUnitController);
        }
    }

}
