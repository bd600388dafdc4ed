/*
 * Drives the on-screen look of one unit: which base sprite or child animation renderer is shown,
 * how the sprite is tinted and layered by visibility, build mode and ship, and a set of small
 * status icons spawned as children of this object. Awake fetches icon prefabs from the asset
 * manager singleton. Initialize must run before Update, because Update and most display methods
 * read the parent UnitController it caches. Update polls the parent's visibility each frame and
 * reapplies the tint only when it changes. Other code calls Play and the Show/Remove icon methods,
 * which build icon instances on demand and hide or skip them for unseen opposing units on a client
 * build.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AnimationController : MonoBehaviour {
    /// <summary>
    /// Cached in Initialize from the nearest UnitController on this object or an ancestor; null
    /// until Initialize runs.
    /// </summary>
    public UnitController parentUnitController { get; private set; }                            //is twin to current unit controller (what is the benefit of using them so much?)
    /// <summary>
    /// Holds the name after the Attack remap in Play, so it reads Idle when an Attack was refused
    /// for this unit type.
    /// </summary>
    public AnimationName currentAnimationName { get; private set; }

    /// <summary>
    /// Copied from the parent in Initialize and compared against 0 and 1 throughout: 0 keeps icons
    /// unrotated and shows vision ranges on a client, while 1 on a client build hides unseen
    /// non-guard units instead of greying them.
    /// </summary>
    private int shipID;
    private bool prevIsVisible; //ok because end-of-turn fade works off of mislabeled "visible" condition.

    private SpriteRenderer mySpriteRenderer;
    /// <summary>
    /// Each pair holds a prefab fetched once in Awake and the instance made from it on demand,
    /// parented to this object; a null or destroyed instance makes the matching Show method build a
    /// fresh one.
    /// </summary>
    private GameObject boxIconPrefab, boxIconObj;
    private GameObject freezeIconPrefab, freezeIconObj;
    private GameObject keyIconPrefab, keyIconObj;
    private GameObject surprisedIconPrefab, surprisedIconObj;
    private GameObject confusedIconPrefab, confusedIconObj;
    private GameObject distractedIconPrefab, distractedIconObj;
    private GameObject backstabbedIconPrefab, backstabbedIconObj;
    private GameObject footstepsIconPrefab, footstepsIconObj;
    private GameObject eyeIconPrefab, eyeIconObj;
    private GameObject timerIconPrefab, timerIconObj;
    private GameObject blindIconPrefab, blindIconObj;
    private GameObject dartIconPrefab, dartIconObj;
    /// <summary>
    /// 0 for ship 0 and 180 for any other ship; icons and the HP bar are turned by this about Y so
    /// they are mirrored for the other ship.
    /// </summary>
    private float iconYRotation;

    /// <summary>
    /// Child renderers found in Initialize; Play enables those whose animationName matches and
    /// disables the rest.
    /// </summary>
    private AnimationRenderer[] animationRenderers;

    // Initial set-up. Called only once.
    private void Awake() {
        // Needs AssetManagerController.assetManager set already; a key the manager does not know
        // comes back as a null prefab and only fails later, when a Show method instantiates it.
        mySpriteRenderer                    = gameObject.GetComponent<SpriteRenderer>();
        boxIconPrefab                       = AssetManagerController.assetManager.GetAssetGameObject("Icon-Box");
        freezeIconPrefab                    = AssetManagerController.assetManager.GetAssetGameObject("Icon-Freeze");
        surprisedIconPrefab                 = AssetManagerController.assetManager.GetAssetGameObject("Icon-Surprised");
        confusedIconPrefab                  = AssetManagerController.assetManager.GetAssetGameObject("Icon-Confused");
        distractedIconPrefab                = AssetManagerController.assetManager.GetAssetGameObject("Icon-Distracted");
        backstabbedIconPrefab               = AssetManagerController.assetManager.GetAssetGameObject("Icon-Backstab");
        footstepsIconPrefab                 = AssetManagerController.assetManager.GetAssetGameObject("Icon-Footsteps");
        eyeIconPrefab                       = AssetManagerController.assetManager.GetAssetGameObject("Icon-Eye");
        timerIconPrefab                     = AssetManagerController.assetManager.GetAssetGameObject("Icon-Timer");
        blindIconPrefab                     = AssetManagerController.assetManager.GetAssetGameObject("Icon-Blind");
        keyIconPrefab                       = AssetManagerController.assetManager.GetAssetGameObject("Icon-Key");
        dartIconPrefab                      = AssetManagerController.assetManager.GetAssetGameObject("Icon-Dart");
    }

    // Called after "assetManager", "chipmunkBinder", and "BoardManager.boardManager" are set.
    public void Initialize () {
        // GetComponentInParent also searches this object itself, so a UnitController here or on
        // any ancestor is accepted.
        parentUnitController =              gameObject.GetComponentInParent<UnitController>();
        shipID                              = parentUnitController.shipID;
        iconYRotation                       = shipID == 0 ? 0 : 180;
        animationRenderers                  = gameObject.GetComponentsInChildren<AnimationRenderer>();
        // Seeding prevIsVisible with the current value keeps the first Update from reapplying the
        // tint that the next line already applies.
        prevIsVisible                       = parentUnitController.isVisible;
        UpdateDisplayBasedOnVisibility();

        GameObject HPBarPrefab              = AssetManagerController.assetManager.GetAssetGameObject("UnitHPBar");
        GameObject hpBarInstance            = Object.Instantiate(HPBarPrefab);
        // SetParent with worldPositionStays false makes the following localPosition relative to
        // the unit, placing the bar 0.9 above it at z -10.
        hpBarInstance.transform.SetParent(this.transform, false);
        hpBarInstance.transform.localPosition = new Vector3(0, 0.9f, -10f);
        // Turned by iconYRotation so the bar is mirrored the same way as the status icons.
        hpBarInstance.transform.Rotate(new Vector3(0, this.iconYRotation, 0));
        UnitHPBarController myHPBar         = hpBarInstance.GetComponent<UnitHPBarController>();
        myHPBar.Initialize(parentUnitController);

        //alignment
        if (parentUnitController.unitData.sizeTier == 3) { //Flying units
            // Size tier 3 is lifted 0.22 units and tier 1 lowered 0.22; any other tier keeps its
            // position and takes sorting order 10.
            gameObject.transform.Translate(Vector3.up * 0.22f);
            mySpriteRenderer.sortingOrder = 0;             //always below ground (sorting orders weirdly negative in real game, so making explicit)
        } else if (parentUnitController.unitData.sizeTier == 1) {         // Underground units
            gameObject.transform.Translate(Vector3.down * 0.22f);
            mySpriteRenderer.sortingOrder = 20;
        } else {
            mySpriteRenderer.sortingOrder = 10; // on ground, but above shadows
        }

        // Runs after the size-tier branch, so the Underground category overrides whatever order
        // that branch set, e.g. tier 2 gives 10 and then -5.
        if (parentUnitController.unitData.category == UnitCategory.Underground) {
            mySpriteRenderer.sortingOrder = -5;
        }

        // A random lift in [-0.05, 0.05] is added on top of the tier offset, so units of the same
        // tier do not line up exactly.
        if (parentUnitController.unitData.numUnits > 0) { // Need to add a bit more randomness for Swarms
            float ran = UnityEngine.Random.Range(-0.05f, 0.05f);
            gameObject.transform.Translate(Vector3.up * ran);
        }

        // Starting on Idle turns off every child renderer and re-enables the base sprite with its
        // visibility tint.
        Play(AnimationName.Idle);
    }

    private void Update () {
        // Comparing with prevIsVisible reruns the tint logic only on a change, not every frame.
        if (prevIsVisible != parentUnitController.isVisible) {
            UpdateDisplayBasedOnVisibility();
            prevIsVisible = parentUnitController.isVisible;
        }

        // Blind state is checked every frame; while it is off, RemoveBlindIcon destroys any blind
        // icon that exists.
        if (parentUnitController.isBlind) {
            ShowBlindIcon();
        }  else {
            RemoveBlindIcon();
        }
    }

    private void OnDestroy() {
    }

    //play/hide animation. Disable/enable basic sprite renderer in same step
    public void Play(AnimationName animationName) {
        // Attack is only played for Landmine and RaccoonBomb units; every other unit type falls
        // back to Idle here, before the branch below.
        if (animationName == AnimationName.Attack && parentUnitController.unitType != UnitType.Landmine && parentUnitController.unitType != UnitType.RaccoonBomb) {
            animationName = AnimationName.Idle;
        }
           
        // None hides both the child renderers and the base sprite, leaving the unit invisible
        // without changing its tint.
        if (animationName == AnimationName.None) {
            foreach (AnimationRenderer animationRenderer in animationRenderers) {
                animationRenderer.SetActive(false);
            }
            mySpriteRenderer.enabled = false;
        }  else if (animationName == AnimationName.Idle) {
            foreach (AnimationRenderer animationRenderer in animationRenderers) {
                animationRenderer.SetActive(false);
            }
            mySpriteRenderer.enabled = true;
            // Idle re-derives color, vision range and timer icon from current visibility,
            // replacing any tint left by Fade or a hide override.
            UpdateDisplayBasedOnVisibility();
        }  else {
            bool animationFound = false;

            // Every renderer with a matching name is enabled, so several child renderers can play
            // together; all others are disabled.
            foreach (AnimationRenderer animationRenderer in animationRenderers) {
                if (animationRenderer.animationName == animationName) {
                    animationRenderer.SetActive(true);
                    animationFound = true;
                }  else {
                    animationRenderer.SetActive(false);
                }
            }

            // The base sprite is turned off whenever a non-Idle animation is requested, even if no
            // renderer matched, which leaves the unit blank apart from the warning.
            mySpriteRenderer.enabled = false;
            if (!animationFound) {
                Debug.LogWarning("Animation " + animationName + " not found for " + parentUnitController.idString);
            }
        }

        currentAnimationName = animationName;
    }

    /// <summary>
    /// Sets sprite tint, vision range, timer and some icons from visibility, build mode, category
    /// and ship, then picks the layer from the final tint. isHideOverride makes the sprite fully
    /// transparent and hides vision range and timer regardless of state.
    /// </summary>
    public void UpdateDisplayBasedOnVisibility(bool isHideOverride = false) {
        if (isHideOverride) {
            mySpriteRenderer.color = Color.clear;
            ShowVisionRange(false);
            ShowTimerIcon(false);
        }
        else if (GameConstants.BUILD_MODE != BuildMode.Client) { // host and Single Player require no additional fudging.
            if (!parentUnitController.isVisible) {               // Request was this getter function.
                mySpriteRenderer.color = Color.grey;
                ShowVisionRange(true);
                ShowTimerIcon(parentUnitController.isActivationTimerOn);
            } else {
                mySpriteRenderer.color = Color.white;
                ShowVisionRange(true);
                ShowTimerIcon(parentUnitController.isActivationTimerOn);
            }
        } else if (GameConstants.BUILD_MODE == BuildMode.Client) {
            // Guards on a client: a hidden guard on ship 1 is greyed with no vision range, a
            // hidden guard on ship 0 stays white with its range, and a seen guard is white with
            // its range shown only for ship 0.
            if (parentUnitController.unitData.category == UnitCategory.Guard) {
                if (!parentUnitController.isVisible) {           // The only shouldDraw==false case to spec for guards.
                    if (shipID == 1) {
                        mySpriteRenderer.color = Color.grey;
                        ShowVisionRange(false);
                    }
                    else {
                        mySpriteRenderer.color = Color.white;
                        ShowVisionRange(true);
                    }
                } else {
                    mySpriteRenderer.color = Color.white;
                    // A seen, frozen guard re-shows an existing freeze icon; a missing icon is not
                    // created here.
                    if(freezeIconObj != null && parentUnitController.isFrozen) {
                        freezeIconObj.SetActive(true);
                    }
                    ShowVisionRange(shipID == 0);
                }
            } else {                                             // Thief/Spell
                if (!parentUnitController.isVisible) {
                    // An always-visible unit that is neither obscured nor cloaked is drawn white
                    // even when isVisible is false.
                    if (parentUnitController.unitData.isAlwaysVisible && !parentUnitController.isObscured && !parentUnitController.isCloaked) {
                        mySpriteRenderer.color = Color.white;
                        ShowVisionRange(shipID == 0);
                        ShowTimerIcon(parentUnitController.isActivationTimerOn);
                    } else if (shipID == 1) {
                        // A hidden opposing non-guard unit is made fully clear, so only a freeze
                        // or blind icon that already exists can show its state.
                        mySpriteRenderer.color = Color.clear;

                        if (freezeIconObj != null && parentUnitController.isFrozen) {
                            freezeIconObj.SetActive(true);
                        }

                        if (blindIconObj != null && parentUnitController.isBlind) {
                            blindIconObj.SetActive(true);
                        }

                        ShowVisionRange(false);
                        ShowTimerIcon(false);
                    } else {
                        mySpriteRenderer.color = Color.grey;
                        ShowVisionRange(true);
                        ShowTimerIcon(parentUnitController.isActivationTimerOn);
                    }
                } else {
                    mySpriteRenderer.color = Color.white;
                    // Unity's implicit bool on footstepsIconObj is false for both null and
                    // destroyed objects.
                    if (footstepsIconObj) {
                        footstepsIconObj.SetActive(false);
                    }
                    if (freezeIconObj != null && parentUnitController.isFrozen) {
                        freezeIconObj.SetActive(true);
                    }
                    ShowVisionRange(shipID == 0);
                    ShowTimerIcon(parentUnitController.isActivationTimerOn);
                }

                // For ship 1 these icons are then forced to match visibility, overriding the
                // freeze and blind activations above; e.g. a frozen hidden unit ends with its
                // freeze icon off.
                if (parentUnitController.shipID == 1) {
                    if(freezeIconObj)
                        freezeIconObj.SetActive(parentUnitController.isVisible);
                    if(surprisedIconObj)
                        surprisedIconObj.SetActive(parentUnitController.isVisible);
                    if(blindIconObj)
                        blindIconObj.SetActive(parentUnitController.isVisible);
                    if(keyIconObj)
                        keyIconObj.SetActive(parentUnitController.isVisible);
                }
            }

        }

        // Only an exactly white tint moves the object to layer 5; grey and clear leave it on layer
        // 0.
        if (mySpriteRenderer.color == Color.white) {
            gameObject.layer = 5;
        }  else {
            gameObject.layer = 0;
        }
    }

    /// <summary>
    /// Does nothing when the parent has no vision range controller.
    /// </summary>
    private void ShowVisionRange(bool isShow) {
        if (parentUnitController.visionRangeController ) {
            parentUnitController.visionRangeController.Show(isShow);
        }
    }

    // Made public over drawUntilNextTurn to facilitate drawing across coroutines (or individual frames). https://answers.unity.com/questions/1109877/how-do-co-routines-work-in-unity3d.html
    public void Fade(float pct) {
        // Only units last seen as visible fade; pct 0 gives a 0.8 grey, pct 0.5 gives 0.9 and pct
        // 1 full white on each channel, with alpha fixed at 1.
        if(prevIsVisible) {
            mySpriteRenderer.color = new Color(pct * 0.2f + 0.8f, pct * 0.2f + 0.8f, pct * 0.2f + 0.8f, 1f);
        }
    }

    public void ShowSurprisedIcon() {
        // On a client, a hidden non-guard unit of ship 1 gets no surprised icon at all; the same
        // test gates the freeze, stun, dart and key icons below.
        if (GameConstants.BUILD_MODE == BuildMode.Client && shipID == 1 && parentUnitController.unitData.category != UnitCategory.Guard && !parentUnitController.isVisible) {
            return;
        }

        // While an icon exists, repeated calls do nothing and start no new timer, so the first
        // call's one-second removal decides when it goes.
        if (surprisedIconObj == null) {
            surprisedIconObj = Object.Instantiate(surprisedIconPrefab);
            surprisedIconObj.transform.parent = this.transform;
            surprisedIconObj.transform.localPosition = new Vector3(-0.2f, 0.4f, -10f);
            surprisedIconObj.transform.Rotate(0, this.iconYRotation, 0);
            StartCoroutine(this.RemoveSurprisedIconWithDelay());
        }
    }

    /// <summary>
    /// Destroys the shared surprisedIconObj after one second; if it was destroyed elsewhere
    /// meanwhile, the null check skips it.
    /// </summary>
    private IEnumerator RemoveSurprisedIconWithDelay() {
        yield return new WaitForSeconds(1);
        if (surprisedIconObj != null) {
            Destroy(surprisedIconObj);
        }
    }

    /// <summary>
    /// The backstab icon is kept and reused; each call reactivates it and starts a separate
    /// one-second timer that deactivates it.
    /// </summary>
    public void ShowBackStabbedIcon() {
        if (backstabbedIconObj == null) {
            backstabbedIconObj = Object.Instantiate(backstabbedIconPrefab);
            backstabbedIconObj.transform.parent = this.transform;
            backstabbedIconObj.transform.localPosition = new Vector3(-0.15f, 0.3f, -10f);
            backstabbedIconObj.transform.Rotate(0, this.iconYRotation, 0);
        }
        backstabbedIconObj.SetActive(true);
        StartCoroutine(this.RemoveBackstabbedIconWithDelay());
    }

    private IEnumerator RemoveBackstabbedIconWithDelay() {
        yield return new WaitForSeconds(1);
        if (backstabbedIconObj) {
            backstabbedIconObj.SetActive(false);
        }
    }

    public void ShowFreezeIcon() {
        // Each call replaces any existing freeze icon, so the icon is rebuilt rather than toggled.
        if (freezeIconObj != null) {
            Destroy(freezeIconObj);
        }
        freezeIconObj = Object.Instantiate(freezeIconPrefab);
        freezeIconObj.transform.parent = this.transform;
        freezeIconObj.transform.localPosition = new Vector3(0, -0.4f, -10f);
        freezeIconObj.transform.Rotate(0, this.iconYRotation, 0);

        // don't show freeze on opponent board.
        if (GameConstants.BUILD_MODE == BuildMode.Client && shipID == 1 && parentUnitController.unitData.category != UnitCategory.Guard && !parentUnitController.isVisible) {
            // The icon is still created but left inactive, so UpdateDisplayBasedOnVisibility can
            // turn it on once the unit is seen.
            freezeIconObj.SetActive(false);
        }
    }

    /// <summary>
    /// The field is not cleared; Unity's overloaded null comparison treats the destroyed icon as
    /// null once destruction completes, which is what the Show methods test.
    /// </summary>
    public void RemoveFreezeIcon() {
        if (freezeIconObj != null) {
            Destroy(freezeIconObj);
        }
    }

    private void ShowTimerIcon(bool isShow) {
        if (isShow) {
            if (timerIconObj == null) {
                timerIconObj = Object.Instantiate(timerIconPrefab);
                // The world position is set before parenting and assigning transform.parent keeps
                // world position, so the icon sits 0.45 above the unit at z -10, without the Y
                // rotation other icons get.
                timerIconObj.transform.position = new Vector3(transform.position.x, transform.position.y + 0.45f, -10);
                timerIconObj.transform.parent = this.transform;
            }

            timerIconObj.SetActive(true);
        }  else if (timerIconObj != null ) {
            timerIconObj.SetActive(false);
        }
    }

    private void RemoveTimerIcon() {
        if (timerIconObj != null) {
            Destroy(timerIconObj);
        }
    }

    public void ShowConfusedIcon() {
        // Like freeze, each call rebuilds the confused icon; there is no visibility check for it.
        if (confusedIconObj != null) {
            Destroy(confusedIconObj);
        }
        confusedIconObj = Object.Instantiate(confusedIconPrefab);
        confusedIconObj.transform.parent = this.transform;
        confusedIconObj.transform.localPosition = new Vector3(0.2f, 0.4f, -10f);
        confusedIconObj.transform.Rotate(0, this.iconYRotation, 0);
    }

    public void RemoveConfusedIcon() {
        if (confusedIconObj != null) {
            Destroy(confusedIconObj);
        }
    }

    public void ShowStunnedIcon() {
        if (GameConstants.BUILD_MODE == BuildMode.Client && shipID == 1 && parentUnitController.unitData.category != UnitCategory.Guard && !parentUnitController.isVisible) {
            return;
        }

        if (distractedIconObj == null) {
            distractedIconObj = Object.Instantiate(distractedIconPrefab);
            // This world position is overwritten by the localPosition set after parenting, which
            // alone decides the final place.
            distractedIconObj.transform.position = new Vector3(transform.position.x + 0.2f, transform.position.y + 0.4f, -10);
            distractedIconObj.transform.parent = this.transform;
            distractedIconObj.transform.localPosition = new Vector3(0.2f, 0.4f, -10);
            distractedIconObj.transform.Rotate(0, this.iconYRotation, 0);
        }
    }

    public void RemoveStunnedIcon() {
        if (distractedIconObj != null) {
            Destroy(distractedIconObj);
        }
    }

    public void ShowEyeIcon() {
        // Shown for any unit on host or single-player; on a client, only for non-spell units that
        // belong to ship 0 or are visible.
        if ((parentUnitController.unitData.category != UnitCategory.Spell && GameConstants.BUILD_MODE == BuildMode.Client && (shipID == 0 || parentUnitController.isVisible))
            || (GameConstants.BUILD_MODE == BuildMode.Host || GameConstants.BUILD_MODE == BuildMode.SinglePlayer)
            ) {
            if (eyeIconObj != null) {
                Destroy(eyeIconObj);
            }
            eyeIconObj = Object.Instantiate(eyeIconPrefab);
            eyeIconObj.transform.position = new Vector3(transform.position.x, transform.position.y + 0.4f, -10);
            eyeIconObj.transform.parent = this.transform;
            eyeIconObj.transform.localPosition = new Vector3(0f, 0.4f, -10);
            eyeIconObj.transform.Rotate(0, this.iconYRotation, 0);

            // The new icon is passed by reference, so a timer from an earlier call destroys only
            // its own icon, never the replacement.
            StartCoroutine(this.RemoveEyeIconWithDelay(eyeIconObj));
        }
    }

    private IEnumerator RemoveEyeIconWithDelay(GameObject icon) {
        yield return new WaitForSeconds(1);
        if (icon != null) {
            Destroy(icon);
        }
    }

    public void ShowBlindIcon() {
    }

    public void RemoveBlindIcon() {
        if (blindIconObj != null) {
            Destroy(blindIconObj);
        }
    }

    public void ShowTrackedIcon() {
        // The dart icon is made once and then only toggled, using the same hidden-opponent test as
        // the surprised icon.
        if (dartIconObj == null) {
            dartIconObj = Object.Instantiate(dartIconPrefab);
            dartIconObj.transform.parent = this.transform;
            dartIconObj.transform.localPosition = new Vector3(0, 0.6f, -10f);
            dartIconObj.transform.Rotate(0, this.iconYRotation, 0);
        }

        if (GameConstants.BUILD_MODE == BuildMode.Client && shipID == 1 && parentUnitController.unitData.category != UnitCategory.Guard && !parentUnitController.isVisible) {
            dartIconObj.SetActive(false);
        }  else {
            dartIconObj.SetActive(true);
        }
    }

    public void RemoveTrackedIcon() {
        if (dartIconObj != null) {
            Destroy(dartIconObj);
        }
    }

    public void ShowBoxIcon() {
        if (boxIconObj == null) {
            boxIconObj = Object.Instantiate(boxIconPrefab);
            // Set in world space and then parented, like the timer icon, and never rotated.
            boxIconObj.transform.position = new Vector3(transform.position.x, transform.position.y + 0.45f, -10);
            boxIconObj.transform.parent = this.transform;
        }
        boxIconObj.SetActive(true);
    }

    public void RemoveBoxIcon() {
        // Deactivates instead of destroying, so ShowBoxIcon reuses the same instance.
        if (boxIconObj) {
            boxIconObj.SetActive(false);
        }
    }

    public void ShowKeyIcon() {
        if (keyIconObj == null) {
            keyIconObj = Object.Instantiate(keyIconPrefab);
            keyIconObj.transform.parent = this.transform;
            // Unlike the dart icon at the same local spot, the key icon is not rotated by
            // iconYRotation.
            keyIconObj.transform.localPosition = new Vector3(0, 0.6f, -10f);
        }

        // For non-guard units of ship 1 on a client, UpdateDisplayBasedOnVisibility also re-syncs
        // this icon to visibility later.
        if (GameConstants.BUILD_MODE == BuildMode.Client && shipID == 1 && parentUnitController.unitData.category != UnitCategory.Guard && !parentUnitController.isVisible) {
            keyIconObj.SetActive(false);
        }  else {
            keyIconObj.SetActive(true);
        }
    }

    public void RemoveKeyIcon() {
        if (keyIconObj != null) {
            Destroy(keyIconObj);
        }
    }
}
