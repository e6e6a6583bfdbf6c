// Engine stand-in, not the engine: scenes are code that the host registers under a name.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static string activeScene, pending;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>The host's builder creates the scene's objects when the scene loads.</summary>
        public static void Register(string name, Action builder) => builders[name] = builder;

        public static Scene GetActiveScene() => new Scene { name = activeScene };

        public static void LoadScene(string name)
        {
            // Outside a frame the scene loads at once, while Unity always completes LoadScene in
            // the next frame.
            if (Engine.InFrame) pending = name;
            else Load(name);
        }

        internal static void Reset()
        {
            activeScene = pending = null;
        }

        internal static void LoadPending()
        {
            string name = pending;
            pending = null;
            if (name != null) Load(name);
        }

        private static void Load(string name)
        {
            if (!builders.TryGetValue(name, out Action build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in Engine.Roots.Where(o => !o.persistent)) Engine.DestroyNow(go);
            Engine.holding = true;
            try { build(); }
            finally { Engine.Release(); }
            activeScene = name;
            sceneLoaded?.Invoke(new Scene { name = name }, LoadSceneMode.Single);
            Engine.FlushDestroys();
        }
    }
}
