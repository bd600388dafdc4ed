/*
 * Drives a slider-and-text health bar. Setting barValue updates the fill fraction and the floored
 * label, and Start can widen the slider in proportion to maxBarValue.
 */
using UnityEngine;
using UnityEngine.UI;

public class HPBarController : MonoBehaviour
{
	public float maxBarValue;

	//Only used if Is Adjust Width With MaxBarValue is checked as true
	float widthPerValue = 15;

	//shipID, needed for monstrous content.
	public int shipID;

	public bool isAdjustWidthWithMaxBarValue;
	public bool isShowBarLabel;

	float _barValue;
	public float barValue{
		get{ return _barValue;}
		set{ 
			_barValue=value;
			// maxBarValue must be non-zero. For example, 45.7 out of 60 fills about 0.76 and the
			// label shows "45".
			hpSlider.value = _barValue / maxBarValue;
			hpLabel.text = Mathf.Floor(_barValue).ToString();
		}
	}

	Slider hpSlider;
	Text hpLabel;


	/// <summary>
	/// The children are found in Awake, so barValue and setBarColor need a child Slider and Text to
	/// exist.
	/// </summary>
	void Awake() {
		hpSlider = GetComponentInChildren<Slider> ();
		hpLabel = GetComponentInChildren<Text> ();
	}

	void Start() {
		if (isAdjustWidthWithMaxBarValue) {
			// With the fixed 15 per value, a maxBarValue of 4 makes the slider 60 wide and keeps
			// its height.
			float sizeDeltaX = maxBarValue * widthPerValue;
			GameObject hp = transform.Find ("HPSlider").gameObject;
			RectTransform rt = hp.GetComponent<RectTransform> ();
			Vector2 size = rt.sizeDelta;
			rt.sizeDelta = new Vector2 (sizeDeltaX, size.y);
		}
		if (!isShowBarLabel) {
			hpLabel.enabled = false;
		}
	}

	public void setBarColor(Color _color){
		GameObject hp = transform.Find ("HPSlider").gameObject;
		GameObject fill = hp.transform.Find ("Fill Area").Find ("Fill").gameObject;
		Image hpFill = fill.GetComponent<Image> ();
		hpFill.color = _color;

		hpLabel.color=Color.black;
	}

	void setPos(Vector2 pos2D){

	}
}
