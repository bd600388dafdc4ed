/*
 * Holds a lane's id. On Awake it logs an error if the renderer's width differs from
 * GameConstants.LANE_LENGTH by more than 0.01.
 */
using UnityEngine;

public class LaneController : MonoBehaviour
{
	public int id { get; protected set; }

	public void Initialize(int _id) {
		id = _id;
	}

	void Awake() {
		if(Mathf.Abs (gameObject.GetComponent<Renderer> ().bounds.size.x - GameConstants.LANE_LENGTH) > .01f) {
			Debug.LogError ("Lane's actual length differ from that defined in the game constants: "+gameObject.GetComponent<Renderer> ().bounds.size.x+ " vs "+GameConstants.LANE_LENGTH);
		}
	}

}
