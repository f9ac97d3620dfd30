using static CALDEZO.ECS;
using static CALDEZO.Motion;
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

/// <summary>
/// Basic Logging class. Wraps access to the Debug class functions and checks
/// some parameters to only log when we want.
/// </summary>
public class Log
{
    #region Properties
    /// <summary>
    /// Enables/Disables the "simple" way of logging 
    /// </summary>
    public static bool printDebugs = true;

    /// <summary>
    /// Forces printing regardless of the other settings.
    /// </summary>
    public static bool force;
    /// <summary>
    /// Is the current platform one where we shouldn't print log except on dev/debug build ?
    /// </summary>
    private static bool IsDisabledPlatform
    {
        get
        {
            // Mobile player builds are the platforms where logging is suppressed outside debug
            // builds.
            return Application.platform == RuntimePlatform.IPhonePlayer ||
                 Application.platform == RuntimePlatform.Android;
        }
    }

    /// <summary>
    /// Check if we should print the given message (based on a few parameters :
    /// the printDebugs "flag", the platform, the build target (debug, development or retail)
    /// </summary>
    private static bool CanPrint
    {
        // force overrides everything, including printDebugs being false. Otherwise logging needs
        // printDebugs and either a debug build or a platform other than iOS or Android.
        get { return (printDebugs && (Debug.isDebugBuild || !IsDisabledPlatform)) || force; }
    }
    #endregion

    /// <summary>
    /// Displays a generic message in the Console window, with its stacktrace if the
    /// Collapse flag is enabled.
    /// Since the Console is stripped in editor, no need to strip that call.
    /// <param name="message">The message to log to the console.</param>
    public static void Message(object message)
    {
        if (!CanPrint)
            return;

        Debug.Log(message);
    }

    /// <summary>
    /// Same as <see cref="Message(object)"/> with a Unity Object as parameter. The
    /// Editor will select it if the message is selected in the Console.
    /// <param name="message">The message to log to the console.</param>
    /// <param name="o">Context object</param>
    public static void Message(object message, UnityEngine.Object o)
    {
        if (!CanPrint)
            return;

        Debug.Log(message, o);
    }

    /// <summary>
    /// Displays a warning message ! Don't abuse, today's warning can be tomorrow's
    /// bad-ass bug :)
    /// </summary>
    /// <param name="message"></param>
    public static void Warning(object message)
    {
        if (!CanPrint)
            return;

        Debug.LogWarning(message);
    }

    /// <summary>
    /// Same as <see cref="Warning(object)"/> with a Unity Object as context.
    /// </summary>
    /// <param name="message"></param>
    /// <param name="o"></param>
    public static void Warning(object message, UnityEngine.Object o)
    {
        if (!CanPrint)
            return;

        Debug.LogWarning(message, o);
    }

    /// <summary>
    /// Logs an error message. This one is not meant to crash the app but can. Try to handle
    /// it in case an error occurs.
    /// </summary>
    /// <param name="message">Message to display</param>
    public static void Error(object message)
    {
        if (!CanPrint)
            return;

        Debug.LogError(message);
    }

    /// <summary>
    /// Same as <see cref="Error(object)"/> with a context object.
    /// </summary>
    /// <param name="message"></param>
    /// <param name="o"></param>
    public static void Error(object message, UnityEngine.Object o)
    {
        if (!CanPrint)
            return;

        Debug.LogError(message, o);
    }

    /// <summary>
    /// Logs an Exception.
    /// Yeah, I know. Exception aren't Errors. But since in this app we should not encounter any
    /// Exception, they are bugs and hence, Errors ;)
    /// </summary>
    /// <param name="e">The Exception to log</param>
    public static void Exception(Exception e)
    {
        if (!CanPrint)
            return;

        Debug.LogException(e);
    }

    /// <summary>
    /// Anoter "simple" way of logging : this one enables you to log some bits
    /// of your stuff with an extremely simple code :
    /// <code>Log.Message("some data currently being processed : " + x + ", " + y)</code>
    /// will become :
    /// <code>Log.Dump(new {X = x, Y = y})</code>
    /// </summary>
    /// <param name="obj"></param>
    public static void Dump(object obj)
    {
        if (!CanPrint)
            return;

        // Public instance fields are listed, then public properties, which is how anonymous types
        // expose their members. Indexers are skipped, as they need an index.
        var fields = obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);

        string output = string.Empty;

        foreach (var field in fields)
        {
            // Each field becomes a line like "X = 3". A null obj throws on the GetType call above.
            output += field.Name + " = " + field.GetValue(obj) + "\n";
        }

        foreach (var property in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            if (property.GetIndexParameters().Length == 0)
                output += property.Name + " = " + property.GetValue(obj, null) + "\n";
        }

        Debug.Log(output);
    }
}
