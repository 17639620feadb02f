// Stand-in for Unity's Resources and SceneManager: views from data/Views become prefabs, other assets are blank placeholders; loads go through the host's scene builder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> s_cache = new Dictionary<(string, Type), Object>();
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (s_cache.TryGetValue((path, systemTypeInstance), out Object o) && o) return o;
            return s_cache[(path, systemTypeInstance)] = Make(path, systemTypeInstance);
        }
        /// <summary>
        /// A missing view still gives an empty GameObject named after the file, and other types a
        /// blank instance; Unity's Resources.Load returns null instead.
        /// </summary>
        static Object Make(string path, Type type)
        {
            string name = Path.GetFileName(path);
            bool wantGo = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            if (wantGo)
            {
                GameObject go = Core.BuildView(path, true);
                if (go == null) { Core.s_building = true; try { go = new GameObject(name); } finally { Core.s_building = false; } }
                if (!typeof(Component).IsAssignableFrom(type)) return go;
                Component c = go.GetComponent(type);
                if (c == null) { Core.s_building = true; try { c = go.AddComponent(type); } finally { Core.s_building = false; } }
                return c;
            }
            Object a;
            try { a = (Object)Activator.CreateInstance(type, true); } catch (MissingMethodException) { a = (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type); }
            a.name = name;
            return a;
        }
        internal static void Reset() => s_cache.Clear();
        /// <summary>
        /// Frees nothing and returns a finished operation; Unity unloads unreferenced assets
        /// asynchronously.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }
    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Core.s_sceneName };
        public static void LoadScene(string sceneName) => Core.RequestLoad(sceneName, null);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Application.LoadLevelAsync(sceneName);
    }
}
