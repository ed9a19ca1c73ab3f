/*
 * Login keeps the current login name, logs out and then shows DialogLogin in a loop until
 * PluginAuth.TryLogin accepts the entry or the dialog is not confirmed. Call runs Login from the
 * menu entry registered in Init and closes the main window if nobody is logged in afterwards. Init
 * also keeps the main form's "Benutzer" info in step with PluginAuth.CurrentChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Attributes;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary>
    /// Die Anmeldung beim Start und über das Menü (Benutzer wechseln). Ein falsches Passwort wird
    /// abgewiesen und erneut gefragt; wer abbricht, bleibt abgemeldet.
    /// </summary>
    public class PluginFunctionLogin : PluginFunction, IPluginFunctionLogin
    {
        public const string MESSAGE_LOGIN_FAILED = "Anmeldename oder Passwort ist falsch.";

        public event EventHandler UserLoggedIn;

        public PluginFunctionLogin()
        {
            Caption = "Benutzer wechseln...";
        }

        [Requirement]
        public IPluginAuth PluginAuth { get; set; }

        [Requirement]
        public IPluginMenu PluginMenu { get; set; }

        public override void Init()
        {
            PluginMenu.Register("/x_system/1_login", this);
            // A null argument shows "nicht angemeldet".
            PluginAuth.CurrentChanged += (sender, e) =>
                PluginMenu.SetMainFormInfo(new KeyValuePair<string, string>("Benutzer", e.Argument?.ToString() ?? "nicht angemeldet"));
        }

        public override void Call(ArrayList context)
        {
            Login();
            if (PluginAuth.Current == null)
            {
                // Login returns without a user when the dialog is not confirmed, and the main
                // window is then closed.
                PluginMenu.MdiParent.Close();
            }
        }

        public void Login()
        {
            var login = PluginAuth.Current?.Login ?? string.Empty;
            // The logout comes before the dialog, so a user who was logged in before is logged out
            // even on cancel.
            PluginAuth.Logout();
            while (true)
            {
                using (var dialog = new DialogLogin { Login = login })
                {
                    if (dialog.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }
                    // The typed name is kept, so after a failed attempt the next dialog shows it
                    // again.
                    login = dialog.Login;
                    if (PluginAuth.TryLogin(dialog.Login, dialog.Password))
                    {
                        UserLoggedIn?.Invoke(this, EventArgs.Empty);
                        return;
                    }
                }
                // The warning appears after the dialog is disposed, and then the loop shows a new
                // dialog.
                MessageBoxEx.Show(MESSAGE_LOGIN_FAILED, FormMain.PRODUCT_NAME, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
