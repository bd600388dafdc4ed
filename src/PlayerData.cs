/*
 * Serializable player record holding an id, a display name and ships.
 */
using System;
using UnityEngine;

	[Serializable]
	public struct PlayerData
	{
		public string uuid;
		public string playerName;
		public ShipData[] shipDatas;
	}
