/*
 * Fades a sprite out after Deploy and then destroys its object. Initialize must run first so that
 * the renderer and base colour are cached.
 */
using UnityEngine;

public class DeadIconController : MonoBehaviour
{
	float alphaTimer;
	bool isDeployed=false;

	SpriteRenderer spriteRenderer;
	Color color;

	public void Initialize(Color _color){
		isDeployed = false;
		color = _color;
		spriteRenderer = GetComponent<SpriteRenderer> ();	
	}

	void Update(){
		if (isDeployed) {
			if(alphaTimer<0){
				Destroy (gameObject);
			}else {
				// Alpha falls linearly from 1 at deploy to 0. With a 7-second duration, 3.5
				// seconds left gives an alpha of 0.5.
				spriteRenderer.color = new Color (color.r, color.g , color.b , alphaTimer / GameConstants.UNIT_DEAD_ICON_DURATION);
				alphaTimer -= Time.deltaTime;
			}
		}

	}

	public void Deploy(){
		alphaTimer = GameConstants.UNIT_DEAD_ICON_DURATION;
		isDeployed = true;
	}

}
