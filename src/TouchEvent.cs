/*
 * Snapshot of one finger's touch, keeping start and current position, time and object, plus
 * raycast hits.
 */
using UnityEngine;

public struct TouchEvent
{
    public int fingerID;
    public TouchPhase phase;
    public Vector2 startPos;
    public float startTime;
    public GameObject startGameObject;
    public Vector2 currPos;
    public float currTime;
    public GameObject gameObject;
    public RaycastHit2D[] hits;
}
