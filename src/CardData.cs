/*
 * Serializable card record pairing an id with a unit type and level.
 */
using System;
using UnityEngine;

[Serializable]
public struct CardData
{
    public int id;
    public UnitType unitType;
    public int unitLevel;
}
