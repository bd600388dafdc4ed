using UnityEngine;

/// <summary>
/// A listener of the InputManager's touch events. The InputManager matches gameObject against the
/// colliders under a touch that begins, then sends that touch's later events to the same handler.
/// A MonoBehaviour's own gameObject property implements the member.
/// </summary>
public interface ITouchHandler {
    void HandleTouch(TouchEvent touchEvent);

    GameObject gameObject { get; }
}
