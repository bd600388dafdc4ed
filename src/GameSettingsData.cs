/*
 * ScriptableObject asset, created from the Create menu's Game Settings entry, holding one
 * BuildData reference.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Game Settings")]
public class GameSettingsData : ScriptableObject
{
    [ScriptableObjectSelector(typeof(BuildData))]
    public BuildData buildData;
}
