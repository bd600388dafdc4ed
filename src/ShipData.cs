/*
 * Serializable ship record with a name and its card list.
 */
using System;

[Serializable]
public struct ShipData
{
	public string shipName;
    public CardData[] cardDatas;
}
