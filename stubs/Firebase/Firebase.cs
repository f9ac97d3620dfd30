// Stand-in for Firebase (app and cloud messaging): dependencies are always available; once they are checked,
// messaging issues a registration token and hands it to each live TokenReceived listener once, on a frame.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available }

    public class FirebaseApp
    {
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            Messaging.FirebaseMessaging.Start();
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}

namespace Firebase.Messaging
{
    public class TokenReceivedEventArgs : EventArgs { public string Token { get; } public TokenReceivedEventArgs(string token) => Token = token; }
    // No message is ever received here.
    public class FirebaseMessage { public string From { get; } }
    public class MessageReceivedEventArgs : EventArgs { public FirebaseMessage Message { get; } }

    public static class FirebaseMessaging
    {
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
        static bool started;
        static FirebaseMessaging() => EngineDriver.OnReset += () => { started = false; served.Clear(); TokenReceived = null; MessageReceived = null; };

        internal static void Start()
        {
            if (started) return;
            started = true;
            Deliver(Guid.NewGuid().ToString("N"));
        }

        // Listeners may subscribe from a worker thread (a task continuation), so the frame loop looks for them, and
        // each live listener gets the token once.
        static readonly HashSet<Delegate> served = new HashSet<Delegate>();
        static void Deliver(string token) => EngineDriver.Later(() =>
        {
            if (!started) return;
            foreach (var h in Volatile.Read(ref TokenReceived)?.GetInvocationList() ?? Array.Empty<Delegate>())
                if (!(h.Target is UnityEngine.Object o && o == null) && served.Add(h))
                    ((EventHandler<TokenReceivedEventArgs>)h)(null, new TokenReceivedEventArgs(token));
            Deliver(token);
        });
    }
}

namespace Firebase.Extensions
{
    public static class TaskExtension { } // the game imports this namespace but calls nothing in it
}
