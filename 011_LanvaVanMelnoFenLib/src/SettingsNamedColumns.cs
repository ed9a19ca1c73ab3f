using System.Collections.Generic;
using System.Configuration;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Eine <see cref="ApplicationSettingsBase"/>-Klasse zum Verwalten der Spaltenbreiten.
    /// </summary>
    public sealed class SettingsNamedColumns : ApplicationSettingsBase
    {
        /// <summary>
        /// Erzeugt ein Exemplar der Settings-Klasse, das die Spaltenbreiten (SettingsNamedColumns.ColumnWidths) speichert und lädt.
        /// </summary>
        public SettingsNamedColumns(Control control) : base(GetName(control))
        {
        }

        /// <summary>
        /// Die Breiten der Spalten.
        /// </summary>
        [UserScopedSetting]
        public Dictionary<string, int> ColumnWidths
        {
            // An unset value gives a fresh empty dictionary that is not stored, so edits to it are
            // lost unless the setter is called.
            get { return ((Dictionary<string, int>) (this["ColumnWidths"]) ?? new Dictionary<string, int>()); }
            set { this["ColumnWidths"] = value; }
        }

        private static string GetName(Control control)
        {
            string currentControl = "";

            Control c = control;
            // The control must sit inside a Form; otherwise the parent chain ends in null and this
            // throws.
            while (!(c is Form))
            {
                currentControl = c.Name + "." + currentControl;
                c = c.Parent;
            }

            // The settings key is the form type name followed by the control names from the form
            // down to the control, so equal names under another form do not collide.
            return c.GetType().FullName + "." + currentControl;
        }
    }
}
