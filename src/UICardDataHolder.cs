/*
 * Binds a UI card to its UICardData and draws it. Initialize activates the object, stores the
 * data, sets the Image sprite directly or through CardTransition, and writes the cost text;
 * ShowNothing clears the card and hides it. ChangeColorToDark and ChangeColorToNormal tint every
 * child Image, either at once or along darknessCurve.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UICardDataHolder : MonoBehaviour
{
    public AnimationCurve darknessCurve;

    [HideInInspector]
    public UICardData data;

    public Color darknessBlendColor = Color.gray;

    [Range(0.1f, 3f)]
    public float animationTime = 1;

    public void ShowNothing()
    {
        data = null;
        GetComponent<Image>().sprite = null;
        GetComponentInChildren<Text>().text = string.Empty;
        gameObject.SetActive(false);
    }

    public void Initialize(UnitType type, int level, int cost, Sprite image, bool isImageAnimated, bool animateFromLeft = true)
    {
        gameObject.SetActive(true);
        data = new UICardData();
        data.unitType = type;
        data.image = image;
        data.level = level;
        data.energyCost = cost;
        if (!isImageAnimated) {

            GetComponent<Image>().sprite = image;
        }
        else {
            GetComponent<CardTransition>().Animate(animateFromLeft, image);
        }
        GetComponentInChildren<Text>().text = cost.ToString();
    }

    public void ChangeColorToDark(bool animate)
    {
        // Stopping running coroutines first keeps an earlier fade from overwriting the new target
        // color.
        StopAllCoroutines();
        StartCoroutine(ChangeColor(Color.white, darknessBlendColor, animationTime, animate));
    }

    public void ChangeColorToNormal(bool animate)
    {
        StopAllCoroutines();
        StartCoroutine(ChangeColor(darknessBlendColor, Color.white, animationTime, animate));
    }

    IEnumerator ChangeColor(Color src, Color dest, float time, bool animate)
    {
        var images = GetComponentsInChildren<Image>();
        if (!animate) {
            SetAllSpriteColors(images, dest);
            yield break;
        }
        var spriteColor = src;
        SetAllSpriteColors(images, spriteColor);
        float t = 0;
        // t grows by deltaTime / time, so with a time of 1 at 60 frames per second the fade lasts
        // about 60 frames; the curve's output sets the blend between src and dest.
        while (t < 1) {
            spriteColor = Color.Lerp(src, dest, darknessCurve.Evaluate(t));
            SetAllSpriteColors(images, spriteColor);
            t += Time.deltaTime / time;
            yield return null;
        }
        // Setting dest afterwards lands exactly on the target even when the last t passed 1 or the
        // curve doesn't end at 1.
        spriteColor = dest;
        SetAllSpriteColors(images, spriteColor);
    }

    static void SetAllSpriteColors(Image [] sprites, Color spriteColor)
    {
        for (int i = 0; i < sprites.Length; i++){
			sprites[i].color = spriteColor;
        }
    }
}
