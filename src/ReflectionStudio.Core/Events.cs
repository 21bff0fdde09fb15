/*
 * Carries status messages from the screens to the shell. A screen calls RaiseStatus on the one
 * shared Instance, which passes the message to every StatusChanged handler; the host subscribes
 * one that puts the message in its window title.
 */
using System;
using System.Diagnostics;

namespace ReflectionStudio.Core.Events
{
    public enum StatusEventType
    {
        StartProgress,
        StopProgress
    }

    /// <summary>
    /// Hands the screens' status messages on to the shell that shows them.
    /// </summary>
    public class EventDispatcher
    {
        public static readonly EventDispatcher Instance = new EventDispatcher();

        public event Action<string, StatusEventType> StatusChanged;

        public void RaiseStatus(string message, StatusEventType type)
        {
            // With no handler subscribed, the message is dropped.
            StatusChanged?.Invoke(message, type);
        }
    }

    public static class Tracer
    {
        public static void Error(string message, Exception exception)
        {
            // Writes the exception's type and message, then the caller's text on a new line.
            Trace.TraceError("{0}: {1}{2}{3}", exception.GetType().Name, exception.Message, Environment.NewLine, message);
        }
    }
}
