using UnityEngine;

//Serves to activate child animation. Theoretically inefficient because needs orientation flags redeclared here.
//But also gets around some annoying animation defects of existing animation system.
public class AnimationRenderer : MonoBehaviour {
    public AnimationName animationName;

    private SpriteRenderer mySpriteRenderer;

    private void Awake() {
        mySpriteRenderer = gameObject.GetComponent<SpriteRenderer>();
    }

    public void SetActive (bool _isActive) {
        // Only toggles the sprite renderer; the GameObject and any other components stay active.
        mySpriteRenderer.enabled = _isActive;
    }
}
