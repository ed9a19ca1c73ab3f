using System;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Attribut für IMenuItem.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class MenuItemFormAttribute : PathAttribute
    {
        /// <summary>
        /// Erzeugt die Attributklasse für einen Formeintrag.
        /// </summary>
        public MenuItemFormAttribute(Type form, string path, uint maxOpen, bool dialog) : base(path)
        {
            // A MaxOpen of 0 means the number of open forms is not limited.
            Form = form;
            MaxOpen = maxOpen;
            Dialog = dialog;
        }

        /// <summary>
        /// Erzeugt die Attributklasse für einen Formeintrag.
        /// </summary>
        public MenuItemFormAttribute(Type form, string path) : base(path)
        {
            // This overload leaves MaxOpen at 0 (unlimited) and Dialog at false.
            Form = form;
        }
        
        /// <summary>
        /// Gibt an, ob das Form modal angezeigt wird.
        /// </summary>
        public bool Dialog { get; private set; }

        /// <summary>
        /// Gibt die Formklasse an, die geöffnet wird.
        /// </summary>
        public Type Form { get; private set; }

        /// <summary>
        /// Gibt an, wie häufig das Form gleichzeitig geöffnet sein darf.
        /// Ist der Wert 0 (Standard), ist das Öffnen nicht beschränkt. Ist der Wert größer 0, dann
        /// ist die Anzahl die maximale Grenze der gleichzeitig offenen Fomulare.
        /// </summary>
        public uint MaxOpen { get; private set; }
    }
}
