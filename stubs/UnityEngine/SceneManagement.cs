/*
 * Stand-in for the engine's scene management: LoadScene asks EngineHost to swap scenes at the start of the next
 * frame (builders the host registered lay them out); sceneLoaded is raised once the new scene is built.
 */
using System;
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
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static Scene _activeScene = new Scene { name = "" };

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName)
        {
            EngineHost.RequestScene(sceneName);
        }

        public static Scene GetActiveScene()
        {
            return _activeScene;
        }

        internal static void SetActiveScene(string name)
        {
            _activeScene = new Scene { name = name };
        }

        internal static void RaiseSceneLoaded()
        {
            try
            {
                sceneLoaded?.Invoke(_activeScene, LoadSceneMode.Single);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void Reset()
        {
            SetActiveScene("");
            sceneLoaded = null;
        }
    }
}
