/*
 * Bolt log writer that forwards to the Unity console only those Info messages not starting with
 * "Raising", and drops all debug, warning and error output.
 */
using System;
using UnityEngine;

public class ShutupWriter : BoltLog.IWriter
{
    public void Dispose()
    {

    }

    public void Info(string message)
    {
        if (!message.StartsWith("Raising"))
        {
            UnityEngine.Debug.Log(message);
        }
    }

    public void Debug(string message)
    {
    }

    public void Warn(string message)
    {
    }

    public void Error(string message)
    {
    }
}
