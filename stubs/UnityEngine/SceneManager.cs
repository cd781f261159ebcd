// Stand-in for the Unity engine: scenes, built by the host when they load.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static Scene _active;
        private static string _pending;

        /// <summary>For the host: raised once the scene has loaded, to build its objects.</summary>
        public static event Action<Scene> sceneLoaded;

        public static Scene GetActiveScene() => _active;

        /// <summary>
        /// Loads at the end of the frame, or at once between frames: the scene's objects are
        /// destroyed and the named scene becomes the active one.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            _pending = sceneName;
            if (!Engine.InFrame) LoadPending();
        }

        internal static void LoadPending()
        {
            if (_pending == null) return;
            foreach (GameObject root in Engine.Scene.Where(o => o.transform.parent == null).ToList())
            {
                root.DestroyNow();
            }
            _active = new Scene { name = _pending };
            _pending = null;
            sceneLoaded?.Invoke(_active);
        }
    }
}
