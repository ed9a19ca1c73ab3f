using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Classes;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary>
    /// Das Hauptmenü des Programms auf den Menüknoten der Bibliothek. Es stellt auch das
    /// MDI-Hauptfenster und das aktive Fenster bereit.
    /// </summary>
    public class PluginMainMenu : Plugin, IPluginMenu
    {
        private readonly FormMain _formMain;
        private readonly Dictionary<string, MenuNode> _nodes = MenuNode.RootDictionary;
        private readonly Dictionary<string, List<Action<Form>>> _beforeShow = new Dictionary<string, List<Action<Form>>>();
        private readonly Dictionary<string, List<Form>> _shownForms = new Dictionary<string, List<Form>>();

        public PluginMainMenu(FormMain formMain)
        {
            _formMain = formMain;
            _formMain.MdiChildActivate += (sender, e) => ActiveFormStandard = _formMain.ActiveMdiChild as FormStandard;

            Define("/x_system", "System");
            Define("/e_payment", "Zahlungsverkehr");
            Define("/zz_windows", "Fenster");
        }

        public FormStandard ActiveFormStandard { get; set; }

        public Form MdiParent => _formMain;

        public void Define(string path, string caption)
        {
            Define(path, caption, null, null, Keys.None);
        }

        public void Define(string path, string caption, string description)
        {
            Define(path, caption, description, null, Keys.None);
        }

        public void Define(string path, string caption, string description, Image image, Keys shortcutKeys)
        {
            Add(path, () => new MenuNode(path, caption, description, image, true, shortcutKeys));
        }

        public IEnumerable<Form> GetShownForms(string path)
        {
            return _shownForms.TryGetValue(path, out var forms) ? forms.ToList() : Enumerable.Empty<Form>();
        }

        public void Register(string path, IPluginFunction function)
        {
            if (Add(path, () => new MenuNode(path, function)))
            {
                function.Demand += (sender, e) => function.Call(e.Argument == null ? new ArrayList() : new ArrayList { e.Argument });
            }
        }

        public void RegisterBeforeShow(string path, Action<Form> beforeShow)
        {
            if (!_beforeShow.ContainsKey(path))
            {
                _beforeShow.Add(path, new List<Action<Form>>());
            }
            _beforeShow[path].Add(beforeShow);
        }

        /// <summary>
        /// Zeigt ein Formular des Menüeintrags: zuerst laufen die vor dem Anzeigen registrierten Aktionen,
        /// dann erscheint es als Dialog oder im Hauptfenster; bis zum Schließen zählt es zu den gezeigten Formularen des Pfades.
        /// </summary>
        public void Show(string path, Form form, bool dialog)
        {
            if (_beforeShow.TryGetValue(path, out var beforeShow))
            {
                beforeShow.ForEach(action => action(form));
            }
            if (!_shownForms.ContainsKey(path))
            {
                _shownForms.Add(path, new List<Form>());
            }
            _shownForms[path].Add(form);
            form.FormClosed += (sender, e) => _shownForms[path].Remove(form);

            if (dialog)
            {
                using (form)
                {
                    form.ShowDialog(_formMain);
                }
            }
            else
            {
                form.MdiParent = (form as FormStandard)?.ShowAsMdiChild == false ? null : _formMain;
                form.Show();
            }
        }

        public void SetBoundsToVisibleScreen()
        {
            var area = Screen.GetWorkingArea(_formMain);
            if (!area.Contains(_formMain.Bounds))
            {
                _formMain.Bounds = Rectangle.Intersect(area, _formMain.Bounds).IsEmpty ? area : Rectangle.Intersect(area, _formMain.Bounds);
            }
        }

        /// <summary> Ein unbekannter Pfad wird ignoriert. </summary>
        public void SetEnabled(string path, bool enabled)
        {
            if (_nodes.TryGetValue(path, out var node))
            {
                node.Enabled = enabled;
            }
        }

        public void SetMainFormInfo(KeyValuePair<string, string> info)
        {
            _formMain.SetInfo(info);
        }

        /// <summary> Fügt einen Knoten unter seinem definierten Elternknoten hinzu; ein bereits definierter Pfad wird ignoriert. </summary>
        /// <returns> Ob der Knoten hinzugefügt wurde. </returns>
        private bool Add(string path, Func<MenuNode> create)
        {
            if (!_nodes.ContainsKey(PathNode.GetParentPath(path)))
            {
                throw new ArgumentException("Der Elternmenüeintrag ist nicht definiert: " + path);
            }

            if (_nodes.ContainsKey(path))
            {
                return false;
            }

            _nodes.Add(path, create());

            // Each node keeps its menu item, so the items are taken off the old menu before the new one is built.
            _formMain.MainMenuStrip?.Items.Clear();
            _nodes.Values.Where(n => !n.IsRoot).ToList().ForEach(n => n.MenuItem.DropDownItems.Clear());
            _formMain.SetMenu(MenuNode.CreateStrip(_nodes.Values.ToList()));
            return true;
        }
    }
}
