// The host side of the UnityEngine stand-in (in Unity, the player itself): the frame loop with its simulated
// clock, scene start, prefabs, and a queue for work handed over from other threads.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        private static readonly ConcurrentQueue<Action> s_Posted = new ConcurrentQueue<Action>();
        private static float s_FixedTime;

        // Set by Application.Quit; RunRealTime stops on it.
        public static bool quitRequested { get; internal set; }

        // Destroys every object (prefabs and DontDestroyOnLoad ones too), clears Resources, the active scene,
        // the clock and all queues. Registered scenes stay registered.
        public static void Reset()
        {
            Lifecycle.Clear();
            Resources.Clear();
            SceneManager.Clear();
            while (s_Posted.TryDequeue(out Action _))
            {
            }
            Time.time = 0f;
            Time.deltaTime = 0f;
            Time.timeScale = 1f;
            s_FixedTime = 0f;
            quitRequested = false;
        }

        // Loads a registered scene now, as the player does with the first scene.
        public static void LoadScene(string name)
        {
            SceneManager.LoadNow(name);
        }

        // A prefab: an object outside every scene (no scripts run, not found by Find*), made to be
        // Instantiate'd; build adds its components and children (every GameObject made in build is part of it).
        public static GameObject Prefab(string name, Action<GameObject> build = null)
        {
            Lifecycle.AssetMode++;
            try
            {
                var root = new GameObject(name);
                build?.Invoke(root);
                return root;
            }
            finally
            {
                Lifecycle.AssetMode--;
            }
        }

        // Runs the action on the frame loop's thread at the start of the next frame (safe from any thread).
        public static void Post(Action action)
        {
            s_Posted.Enqueue(action);
        }

        // One frame: posted actions, Start, FixedUpdate and the physics step (once per fixedDeltaTime of game time), Update,
        // coroutines, LateUpdate, end-of-frame coroutines, Destroy, then a requested scene load.
        public static void Frame(float deltaTime = 1f / 60f)
        {
            Lifecycle.FrameCount++;
            while (s_Posted.TryDequeue(out Action action))
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            float dt = deltaTime * Time.timeScale;
            Time.time += dt;
            Lifecycle.RunStarts();
            s_FixedTime += dt;
            for (int steps = 0; s_FixedTime >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f && steps < 10; steps++)
            {
                s_FixedTime -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Lifecycle.RunMessage("FixedUpdate");
                Physics.Step();
            }
            s_FixedTime = Math.Min(s_FixedTime, Time.fixedDeltaTime);
            Time.deltaTime = dt;
            Lifecycle.RunMessage("Update");
            Lifecycle.RunCoroutines(false);
            Lifecycle.RunMessage("LateUpdate");
            Lifecycle.RunCoroutines(true);
            Lifecycle.ProcessDestroyQueue();
            SceneManager.ProcessPending();
            Lifecycle.Compact();
        }

        public static void RunFrames(int count, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < count; i++)
            {
                Frame(deltaTime);
            }
        }

        // Runs frames until that much game time has passed.
        public static void RunFor(float seconds, float deltaTime = 1f / 60f)
        {
            float end = Time.time + seconds;
            while (Time.time < end)
            {
                Frame(deltaTime);
            }
        }

        // Runs frames until the condition holds (checked before each frame); false if maxSeconds of game time pass first.
        public static bool RunUntil(Func<bool> condition, float maxSeconds, float deltaTime = 1f / 60f)
        {
            float end = Time.time + maxSeconds;
            while (!condition())
            {
                if (Time.time >= end)
                {
                    return false;
                }
                Frame(deltaTime);
            }
            return true;
        }

        // Runs frames in real time, paced to Application.targetFrameRate (60 if unset), until stop returns
        // true or Application.Quit is called.
        public static void RunRealTime(Func<bool> stop = null)
        {
            var clock = Stopwatch.StartNew();
            double last = 0;
            while (!quitRequested && (stop == null || !stop()))
            {
                double frame = 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
                double now = clock.Elapsed.TotalSeconds;
                Frame((float)Math.Min(Math.Max(now - last, 0.001), 0.25));
                last = now;
                double spare = frame - (clock.Elapsed.TotalSeconds - now);
                if (spare > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(spare));
                }
            }
        }
    }
}
