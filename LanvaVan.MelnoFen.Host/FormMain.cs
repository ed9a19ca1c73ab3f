using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary> Das MDI-Hauptfenster. Der Titel zeigt den Programmnamen und die Informationen aus SetMainFormInfo. </summary>
    public class FormMain : Form, IMainForm
    {
        public const string PRODUCT_NAME = "LanvaVan";

        private readonly Dictionary<string, string> _infos = new Dictionary<string, string>();

        public FormMain()
        {
            IsMdiContainer = true;
            Text = PRODUCT_NAME;
            Size = new Size(1024, 768);
            WindowState = FormWindowState.Maximized;
        }

        public string TitleInfos => string.Join(" | ", _infos.Select(i => i.Key + ": " + i.Value));

        /// <summary> Ersetzt das Hauptmenü. </summary>
        public void SetMenu(MenuStrip strip)
        {
            var old = MainMenuStrip;
            strip.MdiWindowListItem = null;
            Controls.Add(strip);
            MainMenuStrip = strip;
            // The old strip is not disposed: its items now belong to the new one.
            Controls.Remove(old);
        }

        public void SetInfo(KeyValuePair<string, string> info)
        {
            _infos[info.Key] = info.Value;
            Text = _infos.Count == 0 ? PRODUCT_NAME : PRODUCT_NAME + " - " + TitleInfos;
        }
    }
}
