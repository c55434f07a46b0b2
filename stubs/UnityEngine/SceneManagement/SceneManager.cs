// Stand-in for Unity's UnityEngine.SceneManagement: scenes are built by the builders that the player
// registers with Host.RegisterScene; loading destroys the objects not kept by DontDestroyOnLoad.
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        private readonly string sceneName;

        internal Scene(string name)
        {
            sceneName = name;
        }

        public string name
        {
            get { return sceneName; }
        }

        public bool IsValid()
        {
            return !string.IsNullOrEmpty(sceneName);
        }

        /// <summary>
        /// Scenes compare by name here; Unity compares handles, so a reloaded scene differs from
        /// the old one there.
        /// </summary>
        public static bool operator ==(Scene a, Scene b) { return a.sceneName == b.sceneName; }
        public static bool operator !=(Scene a, Scene b) { return a.sceneName != b.sceneName; }
        public override bool Equals(object o) { return o is Scene s && s == this; }
        public override int GetHashCode() { return (sceneName ?? "").GetHashCode(); }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene()
        {
            return new Scene(Host.ActiveSceneName);
        }

        public static void LoadScene(string sceneName)
        {
            Host.RequestScene(sceneName, false);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            Host.RequestScene(Host.SceneName(sceneBuildIndex), false);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Host.RequestScene(sceneName, true);
        }

        internal static void RaiseUnloaded(Scene old)
        {
            sceneUnloaded?.Invoke(old);
        }

        internal static void RaiseLoaded(Scene old, Scene now)
        {
            activeSceneChanged?.Invoke(old, now);
            sceneLoaded?.Invoke(now, LoadSceneMode.Single);
        }
    }
}
