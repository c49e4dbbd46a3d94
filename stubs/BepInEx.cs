// Stand-in for the mod loader BepInEx: only what src/ExpGrabFix.cs uses of it.
using System;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string guid, string name, string version) { }
    }

    public abstract class BaseUnityPlugin
    {
        protected LogSource Logger { get; } = new LogSource();
    }

    public class LogSource
    {
        public void LogError(object data) => Console.Error.WriteLine("[Error] " + data);
    }
}
