// Part of the stand-in for the Unity engine: scene loading. A scene's objects come from StandIn.BuildScene.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // As in Unity, the scene changes at the end of the frame.
        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex >= 0 && sceneBuildIndex < StandIn.SceneNames.Count) LoadScene(StandIn.SceneNames[sceneBuildIndex]);
            else Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded: it is not in StandIn.SceneNames");
        }
    }
}
