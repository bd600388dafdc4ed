/*
 * Plays a two-phase shine sweep through the Image's material and swaps in the new sprite at the
 * midpoint, when the shine is widest.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CardTransition : MonoBehaviour {
	private const int MAX_WIDTH=2;

	[Range(0.1f, 10)]
	public float speed=1;


	public void Animate(bool fromLeft, Sprite image) {
		if(fromLeft)
			StartCoroutine(FromLeft(true, image));
		else
			StartCoroutine(FromLeft(false, image));
	}

	/// <summary>
	/// Each phase lasts about 1/speed seconds. Location moves at half the weight's rate, so with
	/// fromLeft it goes from 0 to about 0.5 while width grows from 0 to 2, then from 0.5 to about 1
	/// while width shrinks.
	/// </summary>
	private IEnumerator FromLeft(bool fromLeft, Sprite image) {
		Material mat=GetComponent<Image>().material;
		Sprite prevImage=GetComponent<Image>().sprite;

		float width=0;
		float widthWeight=0;
		float location=(fromLeft)?0:1;
		float locationMover=(fromLeft)?1:-1;

		mat.SetFloat ("_ShineLocation", location);
		mat.SetFloat("_ShineWidth", 0);

		while(widthWeight<1) {
			location+=(locationMover*Time.deltaTime*speed)/2;
			widthWeight+=Time.deltaTime*speed;
			width=Mathf.Lerp(0, MAX_WIDTH, widthWeight);

			// With no previous sprite, the first phase only waits out its time and draws no shine.
			if(prevImage!=null) {
				mat.SetFloat("_ShineLocation", location);
				mat.SetFloat ("_ShineWidth", width);
			}

			// No yield on the last pass, so the sprite swap follows in the same frame.
			if(widthWeight<1) yield return null;
		}
		// Snaps to exact midpoint values, since the last frame's step can overshoot.
		mat.SetFloat ("_ShineLocation", 0.5f);
		mat.SetFloat ("_ShineWidth", MAX_WIDTH);
		GetComponent<Image>().sprite=image;
		location=0.5f;
		widthWeight=1;

		while(widthWeight>0) {
			location+=(locationMover*Time.deltaTime*speed)/2;
			widthWeight-=Time.deltaTime*speed;
			width=Mathf.Lerp(0, MAX_WIDTH, widthWeight);

			mat.SetFloat("_ShineLocation", location);
			mat.SetFloat("_ShineWidth", width);

			if(widthWeight>0) yield return null;
		}

		// Clears the shine so none remains after the sweep.
		mat.SetFloat("_ShineWidth", 0);
	}
}
