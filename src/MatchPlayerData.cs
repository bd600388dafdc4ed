/*
 * Holds one player's serializable match state: an ID, score and card data, plus an integer array
 * for the initial card sort order.
 */
using UnityEngine;
using System;

[System.Serializable]
public class MatchPlayerData
{
	public string  playerID;
	public int score;

	public CardData[] cardDatas;

	public int[] initialCardSortOrder;
}
