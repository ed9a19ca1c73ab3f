/*
 * Connects each form to the FacadeConnector created in Init and removes it when the form closes,
 * so Init must run before Connect.
 */
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Attributes;
using MelnoFen.Kernel.Classes;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary> Versorgt die [AddData]-Methoden eines Fensters aus der Modellfassade, solange es offen ist. </summary>
    public class PluginConnectFormStandardToFacade : Plugin, IPluginConnectFormStandardToFacade
    {
        private FacadeConnector<FormStandard> _connector;

        [Requirement]
        public IPluginModelFacade PluginModelFacade { get; set; }

        public override void Init()
        {
            // The facade is passed as a function rather than a value, so the property is read only
            // when that function is called.
            _connector = new FacadeConnector<FormStandard>(() => PluginModelFacade);
        }

        public void Connect(FormStandard form)
        {
            _connector.Connect(form);
            // Removing the form on FormClosed ends the connection together with the window.
            form.FormClosed += (sender, e) => _connector.Remove(form);
        }
    }
}
