/*
 * Holds one displayed card's unit type, level, sprite and energy cost.
 */
using UnityEngine;

public class UICardData   {
    public UnitType unitType;
    public int level;
    public Sprite image;
    public int energyCost;
}
