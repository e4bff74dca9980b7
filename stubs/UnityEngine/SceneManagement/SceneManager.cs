// Stands in for UnityEngine.SceneManagement.SceneManager: scenes are builder callbacks registered by build index.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<int, Action> s_Builders = new Dictionary<int, Action>();
        static int s_ActiveIndex = -1;
        static int s_PendingIndex = -1;
        static AsyncOperation s_PendingOperation;

        // Our hook: pBuilder creates the scene's objects when the scene at pBuildIndex loads.
        public static void RegisterScene(int pBuildIndex, Action pBuilder)
        {
            s_Builders[pBuildIndex] = pBuilder;
        }

        public static Scene GetActiveScene() { return new Scene(s_ActiveIndex); }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadSceneAsync(sceneBuildIndex);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            if (!s_Builders.ContainsKey(sceneBuildIndex))
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            s_PendingIndex = sceneBuildIndex;
            s_PendingOperation = new AsyncOperation();
            return s_PendingOperation;
        }

        // At the end of the frame: every root object not kept by DontDestroyOnLoad goes and the
        // scene's builder runs (with placeholder filling on).
        internal static void RunPendingLoad()
        {
            if (s_PendingIndex < 0 || (s_PendingOperation != null && !s_PendingOperation.allowSceneActivation))
                return;
            int lIndex = s_PendingIndex;
            AsyncOperation lOperation = s_PendingOperation;
            s_PendingIndex = -1;
            s_PendingOperation = null;
            EngineLoop.DestroyGameObjects(EngineLoop.SceneRoots().FindAll(r => !r.m_DontDestroyOnLoad));
            s_ActiveIndex = lIndex;
            Time.s_LevelLoadTime = Time.s_Time;
            Placeholders.s_BuilderDepth++;
            try
            {
                s_Builders[lIndex]();
            }
            finally
            {
                Placeholders.s_BuilderDepth--;
            }
            if (lOperation != null)
                lOperation.Complete();
        }

        internal static void ClearState()
        {
            s_ActiveIndex = -1;
            s_PendingIndex = -1;
            s_PendingOperation = null;
        }
    }
}
