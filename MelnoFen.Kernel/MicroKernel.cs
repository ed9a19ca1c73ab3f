using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MelnoFen.Kernel.Attributes;

namespace MelnoFen.Kernel.Classes
{
    /// <summary> Erzeugt die Plugins, füllt ihre Anforderungen und steuert Init, Start und Stop. </summary>
    public sealed class MicroKernel
    {
        private readonly List<Plugin> _plugins = new List<Plugin>();

        /// <summary> Die Plugins in der Reihenfolge, in der sie initialisiert werden. </summary>
        private readonly List<Plugin> _ordered = new List<Plugin>();

        /// <summary> Nimmt ein bereits erzeugtes Plugin auf. </summary>
        public void Register(Plugin plugin)
        {
            plugin.Kernel = this;
            _plugins.Add(plugin);
        }

        /// <summary> Erzeugt jede konkrete, nicht generische Pluginklasse der Assemblies, die noch nicht registriert ist. </summary>
        public void Load(IEnumerable<Assembly> assemblies)
        {
            var types = assemblies.SelectMany(GetLoadableTypes)
                                  .Where(IsPluginType)
                                  .Where(t => _plugins.All(p => p.GetType() != t))
                                  .ToList();

            types.ForEach(t => Register((Plugin)Activator.CreateInstance(t)));
        }

        /// <summary> Füllt alle Anforderungen, ruft Init auf allen Plugins und danach Start auf allen auf. </summary>
        public void Start()
        {
            foreach (var plugin in _plugins)
            {
                foreach (var property in GetRequirements(plugin.GetType()))
                {
                    var candidate = _plugins.FirstOrDefault(p => p != plugin && property.PropertyType.IsInstanceOfType(p)) ??
                                    _plugins.FirstOrDefault(property.PropertyType.IsInstanceOfType);

                    if (candidate == null)
                    {
                        throw new KernelException($"{plugin.GetType().FullName}: kein Plugin für die Anforderung {property.Name} ({property.PropertyType.FullName}).");
                    }
                    property.SetValue(plugin, candidate, null);
                }
            }

            // Ein Plugin wird nach den Plugins initialisiert, die es anfordert.
            _ordered.Clear();
            _plugins.ForEach(p => Order(p, new HashSet<Plugin>()));
            _ordered.ForEach(p => p.Init());
            _ordered.ForEach(p => p.Start());
        }

        /// <summary> Beendet alle Plugins in umgekehrter Reihenfolge. </summary>
        public void Stop()
        {
            Enumerable.Reverse(_ordered).ToList().ForEach(p => p.Stop());
        }

        /// <summary> Gibt das erste Plugin des Typs zurück oder null. </summary>
        public T GetPlugin<T>() where T : class
        {
            return GetPlugins<T>().FirstOrDefault();
        }

        /// <summary> Gibt alle Plugins des Typs zurück. </summary>
        public IEnumerable<T> GetPlugins<T>() where T : class
        {
            return _plugins.OfType<T>().ToList();
        }

        internal static IEnumerable<PropertyInfo> GetRequirements(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                       .Where(p => p.IsDefined(typeof(RequirementAttribute), true) && p.GetSetMethod() != null);
        }

        private void Order(Plugin plugin, HashSet<Plugin> visiting)
        {
            if (_ordered.Contains(plugin) || !visiting.Add(plugin))
            {
                return;
            }

            foreach (var property in GetRequirements(plugin.GetType()))
            {
                if (property.GetGetMethod(true).Invoke(plugin, null) is Plugin required)
                {
                    Order(required, visiting);
                }
            }
            _ordered.Add(plugin);
        }

        /// <summary> Eine konkrete, nicht generische Pluginklasse mit öffentlichem parameterlosem Konstruktor. Typen, die sich nicht laden lassen (etwa WPF unter Mono), zählen nicht. </summary>
        private static bool IsPluginType(Type type)
        {
            try
            {
                return typeof(Plugin).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters && type.GetConstructor(Type.EmptyTypes) != null;
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                return exception.Types.Where(t => t != null);
            }
        }
    }
}
