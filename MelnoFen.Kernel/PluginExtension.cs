using System;
using System.Linq;
using System.Reflection;
using MelnoFen.Kernel.Attributes;

namespace MelnoFen.Kernel.Classes
{
    public static class PluginExtension
    {
        /// <summary> Erstellt eine neue Instanz des Plugintyps mit dem Kernel und allen Anforderungen des Originals. </summary>
        public static T Clone<T>(this Plugin plugin) where T : Plugin
        {
            var clone = (T)Activator.CreateInstance(plugin.GetType());
            clone.Kernel = plugin.Kernel;

            foreach (var property in MicroKernel.GetRequirements(plugin.GetType()))
            {
                property.SetValue(clone, property.GetGetMethod(true).Invoke(plugin, null), null);
            }
            return clone;
        }
    }
}
