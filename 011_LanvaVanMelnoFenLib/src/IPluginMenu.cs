/*
 * Combines IPluginFunctionExtensible and IPluginMdi; per menu path it also takes an Action<Form>
 * callback, an enabled flag and a query for that path's forms.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    public interface IPluginMenu : IPluginFunctionExtensible, IPluginMdi
    {
        void RegisterBeforeShow(string path, Action<Form> beforeShow);

        void SetEnabled(string path, bool enabled);

        IEnumerable<Form> GetShownForms(string path);

        void SetMainFormInfo(KeyValuePair<string, string> info);
    }
}
