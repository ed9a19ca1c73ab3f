/*
 * Plugin function that opens a FormSourceTable fed by a source control from the required
 * IPluginSourceControl. Prepare creates the control, initialises the form with it and every
 * IPluginColumnSupplier from the kernel, connects the control through one FacadeConnector shared
 * by all forms of this plugin, and subscribes to export requests. UnPrepare removes the
 * subscription and the form's control from the connector, and the export handler passes the form's
 * data and columns to the overridable Export.
 */
using System.Linq;
using System.Windows.Forms;

using MelnoFen.Source.Controls;
using MelnoFen.Source.Interfaces;

using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Attributes;
using MelnoFen.SourceTable.Forms;

namespace MelnoFen.SourceTable
{
    public class TemplatePluginFunctionFormSourceTable<TControl> : PluginFunctionForm<FormSourceTable>
        where TControl : ControlSource, new()
    {
        FacadeConnector<TControl> _connector;

        [Requirement]
        public IPluginColumnSupplier PluginColumnSupplier { get; set; }

        [Requirement]
        public IPluginSourceControl<TControl> PluginSourceControl { get; set; }

        /// <summary>
        /// Exportiert die aktuelle Tabelle
        /// </summary>
        protected virtual void Export(string fileName, IQueryable data, IColumnDefinition[] columns, IColumnDefinition[] visibleColumnsOrdered, string details)
        {
        }

        protected sealed override void Prepare(FormSourceTable form)
        {
            if (_connector == null)
            {
                // Created lazily on first use and shared by later forms; the facade is read
                // through a delegate at call time rather than captured once.
                _connector = new FacadeConnector<TControl>(() => PluginModelFacade);
            }

            // Each form gets its own newly created and wired control.
            var control = PluginSourceControl.CreateControl();
            form.Init(control, Kernel.GetPlugins<IPluginColumnSupplier>().ToArray());
            _connector.Connect(control);
            form.DemandExport += form_DemandExport;
        }

        protected sealed override void UnPrepare(FormSourceTable form)
        {
            form.DemandExport -= form_DemandExport;
            // The cast succeeds because Prepare gave the form a control created as TControl.
            _connector.Remove((TControl)form.ControlSource);
        }

        void form_DemandExport(object sender, TypedEventArgs<string> typedEventArgs)
        {
            // The sender is the form that raised DemandExport; its current result, column lists
            // and details are collected when the export is requested.
            var form = (FormSourceTable)sender;
            Export(typedEventArgs.Argument
            , form.ControlSource.GetResult()
            , form.ColumnsOrdered.ToArray()
            , form.HiddenColumns.ToArray()
            , form.Details);
        }
    }
}
