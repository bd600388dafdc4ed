using UnityEngine;

/// <summary>
/// The Door unit's own part, on the Door's root object beside its UnitController. Every hit raises
/// the door's alarm, which stays up for at least DOOR_ALARM_MIN_DURATION after the last hit. When
/// the door is gone, its ship posts guards in the open lane.
/// </summary>
public class UnitDoorController : MonoBehaviour
{
    UnitController unitController;

    float alarmTimer;

    void Awake()
    {
        unitController = GetComponent<UnitController>();
        alarmTimer = 0f;
    }

    /// <summary>
    /// Called by UnitController.PerformDamage on every hit. Each hit restarts the alarm's full
    /// duration and shows the eye icon over the door.
    /// </summary>
    public void DamageDoor()
    {
        if (alarmTimer <= unitController.halfDeltaTime)
        {
            Debug.Log(unitController.idString + " door alarm raised, health: " + unitController.health.ToString("N0"));
        }

        alarmTimer = GameConstants.DOOR_ALARM_MIN_DURATION;
        unitController.animationController.ShowEyeIcon();
    }

    /// <summary>
    /// Called by UnitController.Killed. The ship deploys the guards on the server only.
    /// </summary>
    public void OpenDoor()
    {
        Debug.Log(unitController.idString + " door is open in lane " + unitController.laneController.id);

        unitController.shipController.ActivateOpenDoorDefense(unitController.laneController.id);
    }

    /// <summary>
    /// Called by UnitController.FixedUpdate every physics step. The alarm counts down like the
    /// unit's own timers and clears once less than half a step is left.
    /// </summary>
    public void UpdateDoorState()
    {
        if (alarmTimer > unitController.halfDeltaTime)
        {
            alarmTimer -= Time.deltaTime;

            if (alarmTimer <= unitController.halfDeltaTime)
            {
                Debug.Log(unitController.idString + " door alarm cleared.");
            }
        }
    }
}
