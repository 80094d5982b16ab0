// Stand-in for the Unity engine's scene manager (UnityEngine.SceneManagement): scenes are built by
// the host's registered builders and loaded at the start of the next frame.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name => data?.name ?? "";
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static void RaiseActiveSceneChanged(Scene previous, Scene next) => activeSceneChanged?.Invoke(previous, next);

        internal static void Reset() => activeSceneChanged = null;

        public static Scene GetActiveScene() => new Scene(Runtime.activeScene);

        public static void LoadScene(string sceneName) => Runtime.RequestScene(sceneName, null);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation();
            Runtime.RequestScene(sceneName, operation);
            return operation;
        }
    }
}
