using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Attributes;
using MelnoFen.Kernel.Classes;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary>
    /// Liest beim Start die Menü- und Berechtigungsattribute aller Plugins: [AuthorizationItem] definiert
    /// die Berechtigung; [MenuItem] wird ein Menüeintrag, mit [MenuItemForm] einer, der das Formular öffnet
    /// (höchstens MaxOpen zugleich, als Dialog oder im Hauptfenster) und davor die [MenuItemFormBeforeShow]-,
    /// nach dem Schließen die [MenuItemFormAfterClose]-Methoden des Plugins aufruft; [MenuItemAuthorization]
    /// gibt den Eintrag nur mit der Berechtigung frei, und [AfterAuthorizationChanged]-Methoden erhalten bei
    /// jeder Änderung der Berechtigungen deren neuen Wert.
    /// </summary>
    public class PluginMenuItemAttributes : Plugin
    {
        private const BindingFlags METHODS = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        [Requirement]
        public IPluginAuth PluginAuth { get; set; }

        [Requirement]
        public PluginMainMenu PluginMainMenu { get; set; }

        public override void Init()
        {
            foreach (var plugin in Kernel.GetPlugins<IPlugin>())
            {
                var type = plugin.GetType();
                foreach (AuthorizationItemAttribute item in type.GetCustomAttributes(typeof(AuthorizationItemAttribute), false))
                {
                    PluginAuth.Define(item.Path, item.Caption, item.Description);
                }

                var forms = type.GetCustomAttributes(typeof(MenuItemFormAttribute), false).Cast<MenuItemFormAttribute>().ToList();
                foreach (MenuItemAttribute item in type.GetCustomAttributes(typeof(MenuItemAttribute), false).OrderBy(a => ((MenuItemAttribute)a).Level))
                {
                    var form = forms.FirstOrDefault(f => f.Path == item.Path);
                    if (form == null)
                    {
                        PluginMainMenu.Define(item.Path, item.Caption, item.Description, item.Image, item.Shortcut);
                    }
                    else
                    {
                        PluginMainMenu.RegisterBeforeShow(form.Path, f => InvokeFormMethods(plugin, typeof(MenuItemFormBeforeShowAttribute), f));
                        PluginMainMenu.Register(item.Path, new FormFunction(item, () => ShowForm(plugin, form)));
                    }
                }

                foreach (var menu in type.GetCustomAttributes(typeof(MenuItemAuthorizationAttribute), false).Cast<MenuItemAuthorizationAttribute>().GroupBy(a => a.MenuPath))
                {
                    // Der Eintrag ist nur mit allen seinen Berechtigungen freigegeben, auch nach jedem Benutzerwechsel.
                    EventHandler update = (sender, e) => PluginMainMenu.SetEnabled(menu.Key, menu.All(a => PluginAuth.Access(a.AuthorizationPath, a.Intermediate)));
                    menu.ToList().ForEach(a => PluginAuth.Define(a.AuthorizationPath, update));
                    update(this, EventArgs.Empty);
                }

                foreach (var method in type.GetMethods(METHODS))
                {
                    var changed = (AfterAuthorizationChangedAttribute)method.GetCustomAttribute(typeof(AfterAuthorizationChangedAttribute), false);
                    if (changed != null)
                    {
                        PluginAuth.Define(changed.Path, (sender, e) => method.Invoke(method.IsStatic ? null : plugin, new object[] { PluginAuth.Access(changed.Path) }));
                    }
                }
            }
        }

        /// <summary> Ruft die Methoden des Plugins mit dem Attribut auf, deren einziger Parameter das Formular aufnimmt. </summary>
        private static void InvokeFormMethods(IPlugin plugin, Type attribute, Form form)
        {
            foreach (var method in plugin.GetType().GetMethods(METHODS).Where(m => m.IsDefined(attribute, false)))
            {
                var parameters = method.GetParameters();
                if (parameters.Length == 1 && parameters[0].ParameterType.IsInstanceOfType(form))
                {
                    method.Invoke(method.IsStatic ? null : plugin, new object[] { form });
                }
            }
        }

        /// <summary> Öffnet ein neues Formular; sind schon MaxOpen offen, wird das zuletzt geöffnete aktiviert. </summary>
        private void ShowForm(IPlugin plugin, MenuItemFormAttribute attribute)
        {
            var shown = PluginMainMenu.GetShownForms(attribute.Path).ToList();
            if (attribute.MaxOpen > 0 && shown.Count >= attribute.MaxOpen)
            {
                var last = shown.Last();
                if (last.WindowState == FormWindowState.Minimized)
                {
                    last.WindowState = FormWindowState.Normal;
                }
                last.Activate();
                return;
            }

            var form = (Form)Activator.CreateInstance(attribute.Form);
            form.FormClosed += (sender, e) => InvokeFormMethods(plugin, typeof(MenuItemFormAfterCloseAttribute), form);
            PluginMainMenu.Show(attribute.Path, form, attribute.Dialog);
        }

        /// <summary> Der Menüeintrag eines [MenuItem]-Attributs, der sein Formular öffnet. </summary>
        private sealed class FormFunction : IPluginFunction
        {
            private readonly MenuItemAttribute _item;
            private readonly Action _show;

            public FormFunction(MenuItemAttribute item, Action show)
            {
                _item = item;
                _show = show;
            }

            public event EventHandler EnabledChanged;

            public event EventHandler<TypedEventArgs<object>> Demand;

            public string Caption => _item.Caption;

            public string Description => _item.Description;

            public bool Enabled => true;

            public Image Image => _item.Image;

            public Keys ShortcutKeys => _item.Shortcut;

            public void Call(ArrayList context)
            {
                _show();
            }
        }
    }
}
