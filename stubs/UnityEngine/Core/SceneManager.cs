// Stand-in for the game engine's (UnityEngine.SceneManagement) SceneManager and Scene: scenes are host-registered builders (Engine.RegisterScene), loaded at the end of the frame.
using System.Collections.Generic;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        public readonly string name;
        public bool loaded;
        public SceneData(string name) { this.name = name; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name { get { return data?.name; } }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.QueueLoad(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { return Engine.QueueLoad(sceneName, mode); }
        public static Scene GetActiveScene() { return new Scene(Engine.activeScene); }
        public static Scene GetSceneByName(string name)
        {
            foreach (var s in Engine.scenes) if (s.name == name) return new Scene(s);
            return default(Scene);
        }
        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !scene.data.loaded || !Engine.scenes.Contains(scene.data)) return false;
            Engine.activeScene = scene.data;
            return true;
        }
    }
}
