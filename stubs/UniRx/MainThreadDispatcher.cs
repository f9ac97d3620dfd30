// Stand-in for UniRx's MainThreadDispatcher: a MonoBehaviour made on demand that steps micro coroutines in its Update,
// once per engine frame (each yield waits one frame).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public sealed class MainThreadDispatcher : MonoBehaviour
    {
        static MainThreadDispatcher instance;
        readonly List<IEnumerator> updateRoutines = new List<IEnumerator>();

        static MainThreadDispatcher() { EngineDriver.OnReset += () => instance = null; }

        static MainThreadDispatcher Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("MainThreadDispatcher");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<MainThreadDispatcher>();
                }
                return instance;
            }
        }

        // Runs from the dispatcher's next Update on.
        public static void StartUpdateMicroCoroutine(IEnumerator routine) => Instance.updateRoutines.Add(routine);

        void Update()
        {
            // Routines added while these run wait for the next frame.
            for (int i = 0, n = updateRoutines.Count; i < n; i++)
            {
                try
                {
                    if (updateRoutines[i].MoveNext()) continue;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                updateRoutines[i] = null;
            }
            updateRoutines.RemoveAll(r => r == null);
        }
    }
}
