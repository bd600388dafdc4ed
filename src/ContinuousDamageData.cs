/*
 * Plain data holder with public per-second damage rates and effect flags, and no logic.
 */
using UnityEngine;

public class ContinuousDamageData {
	public float damagePerSec;
	public float guardDamagePerSec;
	public float doorDamagePerSec;
	public bool canBlind;
	public bool canObscure;
	public bool canCloak;
	public bool canSlow;
	public bool canTrack;

	/// <summary>
	/// Sets nothing, so every rate starts at zero and every flag at false.
	/// </summary>
	public ContinuousDamageData() {
	}
}
