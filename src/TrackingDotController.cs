/*
 * Moves a dot toward its target at 10 units per second once Fire places the start and end at z =
 * -20, and destroys the dot on arrival; until Fire is called, Update does nothing.
 */
using UnityEngine;

public class TrackingDotController : MonoBehaviour {

    bool isFired;
    float travelDuration;
    Vector3 targetPos3D;

       

	private void Update () {
		
        if(isFired) {
            transform.position = Vector3.MoveTowards(transform.position,
                targetPos3D, 10f * Time.deltaTime);
            if (transform.position == targetPos3D) {
                Destroy(gameObject);
            }
        }
    }

    public void Fire(Vector2 origPos2D, Vector2 _targetPos2D) {
        transform.position = new Vector3(origPos2D.x, origPos2D.y, -20f);
        targetPos3D = new Vector3(_targetPos2D.x, _targetPos2D.y, -20f);
        isFired = true;
    }
}
