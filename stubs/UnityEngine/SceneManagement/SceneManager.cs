// Stand-in for UnityEngine.SceneManagement: one build scene ("Stage", index 0) read from Resources/Scenes/<name>.json, loaded at the start of the next frame.
using System;
using System.Linq;
using System.IO;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly string[] s_buildScenes = { "Stage" };
        static string s_pending;
        static Scene s_active = new Scene { buildIndex = -1, name = "" };

        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= s_buildScenes.Length) Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded.");
            else s_pending = s_buildScenes[sceneBuildIndex];
        }
        /// <summary>
        /// Any name is accepted here and checked only at load, against Resources/Scenes; unlike
        /// Unity, which refuses scenes missing from the build settings, an unlisted scene loads
        /// with buildIndex -1.
        /// </summary>
        public static void LoadScene(string sceneName) { s_pending = sceneName; }
        public static Scene GetActiveScene() { return s_active; }

        internal static void LoadPending()
        {
            if (s_pending == null) return;
            var name = s_pending;
            s_pending = null;
            var file = Path.Combine(Engine.ResourcesPath, "Scenes", name + ".json");
            if (!File.Exists(file))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: no " + file);
                return;
            }
            Engine.DestroyNow(Engine.s_roots.Where(go => !go.m_dontDestroy).ToArray());
            s_active = new Scene { buildIndex = Array.IndexOf(s_buildScenes, name), name = name };
            Loader.LoadScene(file);
        }

        internal static void Reset()
        {
            s_pending = null;
            s_active = new Scene { buildIndex = -1, name = "" };
        }
    }
}
