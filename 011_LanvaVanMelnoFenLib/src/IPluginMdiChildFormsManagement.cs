/*
 * Contract whose two generic methods close or enumerate forms of a given FormStandard-derived
 * type; unlike its neighbours it does not extend IPlugin.
 */
using System.Collections.Generic;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
    public interface IPluginMdiChildFormsManagement
    {
        void CloseAll<TForm>()
            where TForm : FormStandard;

        IEnumerable<TForm> GetAll<TForm>()
            where TForm : FormStandard;
    }
}
