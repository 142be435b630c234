// Stand-in for the BepInEx plugin loader: only what the plugin uses, logging to the console.
using System;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string guid, string name, string version) { }
    }

    public static class Paths
    {
        public static string PluginPath;
    }

    public class LogSource
    {
        public void LogInfo(string message) => Console.WriteLine("[Info] " + message);
        public void LogWarning(string message) => Console.WriteLine("[Warning] " + message);
        public void LogError(string message) => Console.WriteLine("[Error] " + message);
    }

    public class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        protected LogSource Logger = new();
    }
}
