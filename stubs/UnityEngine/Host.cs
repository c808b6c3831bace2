// Stand-in for the Unity engine: the frame loop, time and scenes.
//
// Host-side API (for the start program and the tests; Unity itself has no such class):
//   Host.RunFrame()                   runs one frame of 1/60 s (see below).
//   Host.IsQuitRequested()            true once Application.Quit has been called.
//   Host.SetSceneLoadedCallback(cb)   cb(sceneName) runs inside SceneManager.LoadScene, after the
//                                     old objects are gone: scene files are not read, so the host
//                                     builds the scene's objects there.
//   Host.Reset()                      wipes every object, pending Invoke, time, input, scene and
//                                     quit flag, without calling OnDestroy (a clean world for tests).
// Input is set through Input.SetAxisRaw, SetButtonDown, SetKeyDown and SetJoystickNames.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Host
    {
        internal static List<GameObject> mObjects = new List<GameObject>();
        internal static List<MonoBehaviour> mBehaviours = new List<MonoBehaviour>();
        internal static List<(MonoBehaviour, string, float)> mInvokes = new List<(MonoBehaviour, string, float)>();
        internal static bool mIsQuitRequested;
        internal static Action<string> mSceneLoadedCallback;
        private const float FRAME_SECONDS = 1f / 60f;

        /// <summary>
        /// Advances the time by one step, then calls Start on behaviours not started yet, Update,
        /// the Invokes that are due and OnGUI (for a Layout event, then for a Repaint event), on
        /// enabled behaviours of active objects. Behaviours added during the frame start on the
        /// next one. Input pressed for this frame is then cleared.
        /// </summary>
        public static void RunFrame()
        {
            Time.Advance(FRAME_SECONDS);
            mBehaviours.RemoveAll(b => !b);
            MonoBehaviour[] behaviours = mBehaviours.ToArray();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour && behaviour.IsActiveAndEnabled() && !behaviour.mIsStarted)
                {
                    behaviour.mIsStarted = true;
                    behaviour.SendMessage("Start");
                }
            }
            SendToStarted(behaviours, "Update");
            foreach ((MonoBehaviour, string, float) invoke in mInvokes.ToArray())
            {
                if (invoke.Item3 <= Time.time)
                {
                    mInvokes.Remove(invoke);
                    if (invoke.Item1)
                    {
                        invoke.Item1.SendMessage(invoke.Item2);
                    }
                }
            }
            foreach (EventType eventType in new[] { EventType.Layout, EventType.Repaint })
            {
                Event.current = new Event { type = eventType };
                SendToStarted(behaviours, "OnGUI");
            }
            Input.ClearFrame();
        }

        private static void SendToStarted(MonoBehaviour[] behaviours, string methodName)
        {
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour && behaviour.IsActiveAndEnabled() && behaviour.mIsStarted)
                {
                    behaviour.SendMessage(methodName);
                }
            }
        }

        public static bool IsQuitRequested()
        {
            return mIsQuitRequested;
        }

        public static void SetSceneLoadedCallback(Action<string> callback)
        {
            mSceneLoadedCallback = callback;
        }

        public static void Reset()
        {
            foreach (GameObject gameObject in mObjects.ToArray())
            {
                gameObject.DestroyTree(false);
            }
            mBehaviours.Clear();
            mInvokes.Clear();
            mIsQuitRequested = false;
            Time.Reset();
            Input.Reset();
            SceneManagement.SceneManager.mActiveSceneName = string.Empty;
        }
    }

    public static class Time
    {
        public static float time { get; private set; }

        public static float deltaTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        internal static void Advance(float seconds)
        {
            time += seconds;
            deltaTime = seconds;
            unscaledDeltaTime = seconds;
        }

        internal static void Reset()
        {
            time = 0f;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
        }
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
        internal static string mActiveSceneName = string.Empty;

        public static Scene GetActiveScene()
        {
            return new Scene { name = mActiveSceneName };
        }

        /// <summary>
        /// Loads at once (Unity waits for the next frame): destroys every object not kept by
        /// DontDestroyOnLoad, makes sceneName active and lets the host build it.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            foreach (GameObject gameObject in Host.mObjects.ToArray())
            {
                if (gameObject.transform.parent == null && !gameObject.mIsKeptOnLoad)
                {
                    gameObject.DestroyTree(true);
                }
            }
            mActiveSceneName = sceneName;
            Host.mSceneLoadedCallback?.Invoke(sceneName);
        }
    }
}
