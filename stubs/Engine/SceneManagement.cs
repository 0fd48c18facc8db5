// Stand-in for Unity's engine (UnityEngine.SceneManagement): scenes are builders registered with the Host; loads happen at the end of the frame.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene { name = PlayerLoop.sActiveScene }; }

		public static void LoadScene(string sceneName)
		{
			if (PlayerLoop.sScenes.ContainsKey(sceneName)) PlayerLoop.sPendingScene = sceneName;
			else Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
		}
	}
}
