// Stand-in for Unity's SceneManager (UnityEngine.SceneManagement): LoadScene takes effect at the end of the frame: all
// objects not kept with DontDestroyOnLoad are destroyed, then the builder registered with EngineHost.RegisterScene runs.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName)
		{
			EngineHost.RequestSceneLoad(sceneName);
		}
	}
}
