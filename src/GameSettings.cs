using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class GameSettings : MonoBehaviour {
	[ScriptableObjectSelector(typeof(GameSettingsData))]
	public GameSettingsData gameSettingsAsset;
	public BuildData buildData{ get{ return gameSettingsAsset.buildData; } } 
	public static GameSettings Instance;

	void Awake () {
		if (Instance != null) {
			Debug.LogError ("Only one instance of GameSettings should exist in the scene, the object "+name+" is being destroyed but check your scene setup to do an actual fix");
			DestroyImmediate (gameObject);
			return;
		}
		Instance = this;
	}
}
