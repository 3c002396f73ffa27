// Stand-in for the Unity engine: only what the plug-in and its host use.
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine(message);
    }

    // The game clock in seconds; the host sets it, nothing advances it.
    public static class Time
    {
        public static float time;
    }

    public record struct Color(float r, float g, float b);

    public struct Vector3;

    public class Component
    {
        // The components the host attaches under this one.
        public List<Component> Children = [];

        public List<T> GetComponentsInChildren<T>(bool includeInactive) => Children.OfType<T>().ToList();
    }
}
