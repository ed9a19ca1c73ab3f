using MelnoFen.Kernel.Interfaces;

namespace MelnoFen.Kernel.Classes
{
    /// <summary> Basisklasse aller Plugins. Der Kernel ruft Init, Start und Stop auf. </summary>
    public abstract class Plugin : IPlugin
    {
        /// <summary> Referenz auf den Kernel, der das Plugin verwaltet. </summary>
        public MicroKernel Kernel { get; set; }

        /// <summary> Initialisiert das Plugin, nachdem alle Anforderungen gefüllt sind. </summary>
        public virtual void Init() {}

        /// <summary> Startet das Plugin, nachdem alle Plugins initialisiert sind. </summary>
        public virtual void Start() {}

        /// <summary> Beendet den Lebenszyklus des Plugins. </summary>
        public virtual void Stop() {}
    }
}
