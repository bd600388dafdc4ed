using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The health bar over a unit, on the UnitHPBar prefab that AnimationController puts under the
/// unit's sprite. Its child Slider shows health as a fraction of the unit's hit points. The bar is
/// destroyed with the unit.
/// </summary>
public class UnitHPBarController : MonoBehaviour
{
    UnitController unitController;

    Slider hpSlider;

    void Awake()
    {
        hpSlider = GetComponentInChildren<Slider>();
    }

    /// <summary>
    /// Units without hit points (spells, fogs) have no health to show, so their bar is switched
    /// off.
    /// </summary>
    public void Initialize(UnitController _unitController)
    {
        unitController = _unitController;

        if (unitController.unitData.hitPoint <= 0)
        {
            gameObject.SetActive(false);
            return;
        }

        UpdateBar();
    }

    void Update()
    {
        UpdateBar();
    }

    /// <summary>
    /// The slider (0 to 1) clamps, so health below 0 shows as an empty bar.
    /// </summary>
    void UpdateBar()
    {
        hpSlider.value = unitController.health / unitController.unitData.hitPoint;
    }
}
