using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Attribut für IMenuItem.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class MenuItemAttribute : PathAttribute
    {
        /// <summary>
        /// Erzeugt die Attributklasse für alen Menüeinträge ohne Form.
        /// </summary>
        public MenuItemAttribute(Type resources, string captionProperty, string descriptionProperty, string shortcutProperty, string imageProperty, string path)
            : this(resources, captionProperty, descriptionProperty, shortcutProperty, path)
        {
            // Only static non-public properties are looked up, as on generated resource classes; a
            // missing name leaves Image null.
            PropertyInfo property = resources.GetProperty(imageProperty,
                                                          BindingFlags.Static | BindingFlags.NonPublic);
            Image = (property != null)
                        ? ((Image) property.GetValue(null, null))
                        : null;
        }

        /// <summary>
        /// Erzeugt die Attributklasse für alle Menüeinträge ohne Form.
        /// </summary>
        public MenuItemAttribute(Type resources, string captionProperty, string descriptionProperty, string shortcutProperty, string path)
            : this(resources, captionProperty, descriptionProperty, path)
        {
            // A missing shortcut property falls back to the text "None", which is then parsed into
            // Keys.
            PropertyInfo property = resources.GetProperty(shortcutProperty, BindingFlags.Static | BindingFlags.NonPublic);

            string propValue = (property != null)
                          ? ((string) property.GetValue(null, null))
                          : "None";

            // The resource text must name a Keys value; parsing happens while the attribute is
            // constructed.
            Shortcut = StringExtension.Parse<Keys>(propValue);
        }


        /// <summary>
        /// Erzeugt die Attributklasse für alle Menüeinträge ohne Form.
        /// </summary>
        public MenuItemAttribute(string caption, string description, Keys shortcut, Image image, string path)
            : this(caption, description, shortcut, path)
        {
            Image = image;
        }


        /// <summary>
        /// Erzeugt die Attributklasse für alle Menüeinträge ohne Form.
        /// </summary>
        public MenuItemAttribute(Type resources, string captionProperty, string descriptionProperty, string path)
            : base(path)
        {
            PropertyInfo property = resources.GetProperty(captionProperty, BindingFlags.Static | BindingFlags.NonPublic);
            // If the resource property is missing, the given name itself is used as caption, so
            // plain text can be passed instead of a property name.
            Caption = (property != null) ? ((string) property.GetValue(null, null)) : captionProperty;

            property = resources.GetProperty(descriptionProperty, BindingFlags.Static | BindingFlags.NonPublic);
            // The same fallback applies to the description.
            Description = (property != null)
                              ? ((string) property.GetValue(null, null))
                              : descriptionProperty;
        }


        /// <summary>
        /// Erzeugt die Attributklasse für alle Menüeinträge ohne Form.
        /// </summary>
        public MenuItemAttribute(string caption, string description, Keys shortcut, string path)
            : this(caption, description, path)
        {
            Shortcut = shortcut;
        }

        /// <summary>
        /// Erzeugt die Attributklasse für alle Menüeinträge ohne Form.
        /// </summary>
        public MenuItemAttribute(string caption, string description, string path)
            : base(path)
        {
            Caption = caption;
            Description = description;
        }

        /// <summary>
        /// Überschrift des Menüeintrags.
        /// </summary>
        public string Caption { get; private set; }

        /// <summary>
        /// Beschreibung des Menüeintrag.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Ergänzende Grafik. Diese ist optional und wird neben der Überschrift eingefügt.
        /// Wenn kein Grafik gegeben ist, liefert die Eigenschaft null.
        /// </summary>
        public Image Image { get; private set; }

        /// <summary>
        /// Tastenkombination (Accelerator), die den Menüeintrag kurz schließt.
        /// </summary>
        public Keys Shortcut { get; private set; }
    }
}
