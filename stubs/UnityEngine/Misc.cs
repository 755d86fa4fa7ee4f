// Stand-in for small parts of the Unity engine: Debug (to standard error), Gizmos (no-ops),
// UnityException, SendMessageOptions, Handheld (vibration to standard error) and the inspector
// attribute HideInInspector. Written for this project.
using System;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    // The device's vibration: there is no device to shake, so each call is written to standard error.
    public static class Handheld
    {
        public static void Vibrate() { Console.Error.WriteLine("Vibrate"); }
    }
}
