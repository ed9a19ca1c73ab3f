/*
 * Column views are stored under two setting keys. The form's qualified key holds one entry per
 * view, with number, name and description joined by the separator character. The key plus "." plus
 * the view number holds that view's widths as "W:column=width" and its visible columns as
 * "V:column". Every change to the list reads the whole list through GetUserViews, edits it and
 * writes it back with SaveUserViews, so that list setting is the only record of which views exist.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Attributes;
using MelnoFen.Kernel.Classes;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary>
    /// Speichert die benannten Ansichten der Fenster mit Spalteneinstellungen (<see cref="ISettingsColumnsBase"/>)
    /// in den Einstellungen des Benutzers: unter dem Schlüssel des Fensters die Ansichten (Nummer, Name,
    /// Beschreibung), unter Schlüssel.Nummer die Breiten und die sichtbaren Spalten. Beim Öffnen eines
    /// Fensters kommen seine Ansichten ins Menü, und die Wahl einer Ansicht stellt ihre Spalten ein.
    /// </summary>
    public class PluginFormUserViews : Plugin
    {
        /// <summary>
        /// The unit separator character joins number, name and description into one stored string;
        /// GetUserViews splits at it and uses parts 0 to 2.
        /// </summary>
        private const char _SEPARATOR = '\u001f';

        [Requirement]
        public IPluginSettingsManagement PluginSettingsManagement { get; set; }

        public override void Init()
        {
            // Stop removes exactly this handler, so forms created after Stop get no view handling.
            FormStandard.FormCreated += FormStandard_FormCreated;
        }

        public override void Stop()
        {
            FormStandard.FormCreated -= FormStandard_FormCreated;
        }

        private void FormStandard_FormCreated(object sender, EventArgs e)
        {
            var form = (FormStandard)sender;
            // Apply and Save cast the form to ISettingsColumnsBase, so other forms are left
            // unwired.
            if (!(form is ISettingsColumnsBase))
            {
                return;
            }
            form.Load += (s, args) => ShowUserViews(form);
            form.UserViewChanged += (s, args) => Apply(form);
            form.DemandAddUserViewSetting += (s, args) => Save(form);
            form.DemandSaveCurrentUserViewSetting += (s, args) => Save(form);
            // An update demand deletes the current view's list entry and its column values, just
            // like a remove demand.
            form.DemandUpdateCurrentUserViewData += (s, args) => Remove(form, form.CurrentUserView);
            form.DemandRemoveUserViewSetting += (s, args) => Remove(form, form.CurrentUserView);
            // The list is read once and each view is removed in turn; every Remove rereads the
            // list and saves it without that view, so the list ends empty.
            form.DemandRemoveAllUserViewSettings += (s, args) => GetUserViews(form).ForEach(v => Remove(form, v));
        }

        private void Apply(FormStandard form)
        {
            if (form.CurrentUserView == null)
            {
                return;
            }
            var columns = (ISettingsColumnsBase)form;
            var values = PluginSettingsManagement.GetValues(GetKey(form, form.CurrentUserView));
            // Eine neue Ansicht hat noch nichts gespeichert; sie übernimmt den Stand des Fensters.
            if (values.All(string.IsNullOrEmpty))
            {
                return;
            }
            // An entry "W:Amount=120" becomes Substring(2) "Amount=120", split at '=' into key
            // "Amount" and width 120, parsed with the invariant culture that Save used to write
            // it.
            columns.ColumnsWidth = values.Where(v => v.StartsWith("W:")).Select(v => v.Substring(2).Split('='))
                                         .ToDictionary(p => p[0], p => int.Parse(p[1], CultureInfo.InvariantCulture));
            // Visible columns keep the order in which Save wrote them, for example "V:Amount"
            // becomes "Amount".
            columns.VisibleColumns = values.Where(v => v.StartsWith("V:")).Select(v => v.Substring(2)).ToArray();
        }

        private static string GetKey(FormStandard form, INumberNameDescriptionObject userView)
        {
            // For a qualified key "K" and view number 3 this gives "K.3", the key of that view's
            // column values.
            return form.GetQualifiedSettingKey() + "." + userView.Number;
        }

        private List<INumberNameDescriptionObject> GetUserViews(FormStandard form)
        {
            // Empty values are skipped, and each remaining entry becomes a
            // NumberNameDescriptionData built from its three parts with both flags set to true.
            return PluginSettingsManagement.GetValues(form.GetQualifiedSettingKey()).Where(v => !string.IsNullOrEmpty(v)).Select(v => v.Split(_SEPARATOR))
                                           .Select(p => (INumberNameDescriptionObject)new NumberNameDescriptionData(p[0], p[1], p[2], true, true)).ToList();
        }

        private void Remove(FormStandard form, INumberNameDescriptionObject userView)
        {
            if (userView == null)
            {
                return;
            }
            // The list is saved without the view first, and only then are the view's column values
            // cleared.
            SaveUserViews(form, GetUserViews(form).Where(v => v.Number != userView.Number));
            PluginSettingsManagement.ClearSetting(GetKey(form, userView));
        }

        private void Save(FormStandard form)
        {
            var userView = form.CurrentUserView;
            var columns = (ISettingsColumnsBase)form;
            // An entry with the same number is replaced by the current view, which is appended at
            // the end of the list.
            SaveUserViews(form, GetUserViews(form).Where(v => v.Number != userView.Number).Concat(new[] { userView }));
            // All widths are written before all visible columns, each with its "W:" or "V:"
            // prefix, so Apply can tell them apart.
            PluginSettingsManagement.SaveSetting(GetKey(form, userView),
                columns.ColumnsWidth.Select(c => "W:" + c.Key + "=" + c.Value.ToString(CultureInfo.InvariantCulture)).Concat(columns.VisibleColumns.Select(c => "V:" + c)).ToArray());
        }

        private void SaveUserViews(FormStandard form, IEnumerable<INumberNameDescriptionObject> userViews)
        {
            PluginSettingsManagement.SaveSetting(form.GetQualifiedSettingKey(), userViews.Select(v => string.Join(_SEPARATOR.ToString(), v.Number, v.Name, v.Description)).ToArray());
        }

        private void ShowUserViews(FormStandard form)
        {
            // Forms without ISettingsFormUserViews give a null tool strip, and then no view is
            // added.
            var toolStrip = (form as ISettingsFormUserViews)?.ToolStripManagementFormUserSettings;
            // Views are passed to AddOnTop in descending number order.
            foreach (var userView in GetUserViews(form).OrderByDescending(v => v.Number))
            {
                toolStrip?.AddOnTop(userView);
            }
        }
    }
}
