/*
 * Explorer form that shows a ControlSource on the left and its result as a table on the right.
 * Init may run only once; it docks the source control and keeps the column suppliers. Each
 * ResultChanged rebuilds the table: columns are rebuilt only when the result's element type
 * changes, otherwise only the rows are replaced, and the earlier selection is kept if it is still
 * present. Select asks the source to use the element first, and the export button passes a chosen
 * file name to DemandExport listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using MelnoFen.Source.Controls;

namespace MelnoFen.SourceTable.Forms
{
    using LanvaVan.MelnoFen.Lib;
    using LanvaVan.MelnoFen.Lib.Properties;

    public partial class FormSourceTable : FormExplorer
    {
        public FormSourceTable()
        {
            InitializeComponent();
            _buttonExport.Click += _buttonExportOnClick;
        }

        public EventHandler<TypedEventArgs<string>> DemandExport;

        /// <summary>Der vorhandenen Spalten der Tabelle in der Reihenfolge in der Tabelle</summary>
        public IEnumerable<IColumnDefinition> ColumnsOrdered => _controlListViewTable.ColumnsOrdered;

        public ControlSource ControlSource { get; private set; }

        /// <summary>Der nicht vorhandenen Spalten der Tabelle</summary>
        public IEnumerable<IColumnDefinition> HiddenColumns => _controlListViewTable.HiddenColumns;

        /// <summary>
        /// Definiert das Ding in der linken Seite.
        /// </summary>
        /// <param name="controlSource"></param>
        /// <param name="suppliers">Datenanbieter, liefert die Daten nach der Herkunft, bestimmt Spalten.</param>
        public void Init(ControlSource controlSource, IColumnSupplier[] suppliers)
        {
            Condition.ArgumentIsNotNull(controlSource, nameof(controlSource));
            Condition.ArgumentIsNotNull(suppliers, nameof(suppliers));

            // ControlSource is set only by Init, so a non-null value means Init has already run.
            Condition.IsValidOperationIf(ControlSource == null, "Form can be inited only once.");

            ControlSource = controlSource;
            ControlSource.Dock = DockStyle.Fill;
            _panelLeft.Controls.Add(ControlSource);
            _suppliers.AddRange(suppliers);

            // From here on every SetResult on the control redraws the table.
            ControlSource.ResultChanged += (a, b) => RebuildTable();
        }

        public override void Select(object element)
        {
            Condition.ArgumentIsNotNull(element, nameof(element));
            Condition.IsValidOperationIf(ControlSource.IsNotNull(), "ControlSource nicht gesetzt.");
            // Selection happens only if the source reports the element as part of its result after
            // its setting request; otherwise the table stays as it is.
            if (ControlSource.TryUseSettingFor(element))
            {
                _controlListViewTable.Selected = element;
                _controlListViewTable.Focus();
            }
        }

        /// <summary>
        /// Index 1 focuses the source panel and index 2 the table; any other index returns false.
        /// </summary>
        protected override bool SelectControl(int index)
        {
            switch (index)
            {
                case 1:
                    _panelLeft.Focus();
                    return true;
                case 2:
                    _controlListViewTable.Focus();
                    return true;
                default:
                    return false;
            }
        }

        void _buttonExportOnClick(object sender, EventArgs eventArgs)
        {
            // The form title serves as the dialog title and, with ".xlsx" appended and passed
            // through Util.ToValidFileName, as the proposed file name.
            SaveFileDialog saveFileDialog = new SaveFileDialog()
            {
                Title = Text,
                FileName = Util.ToValidFileName(Text + ".xlsx"),
                Filter = Resources.FileFilterExcel
            };

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                DemandExport?.Invoke(this, new TypedEventArgs<string>(saveFileDialog.FileName));
            }
        }

        readonly List<IColumnSupplier> _suppliers = new List<IColumnSupplier>();

        private Type _lastType;

        private void RebuildTable()
        {
            var result = ControlSource.GetResult();

            var type = result.ElementType;

            //um evtl. falls schon selektierte Element zu erhalten.
            object selected = _controlListViewTable.Selected;

            // Columns are rebuilt on the first run or when the element type changes, e.g. from
            // Customer to Order; a new result of the same type keeps the columns and only clears
            // the rows.
            if (_lastType == null || _lastType != type)
            {
                _controlListViewTable.Clear();

                // Every supplier that handles the element type adds its columns, in supplier
                // order.
                var columns =
                    _suppliers.Where(s => s.Handle(result.ElementType))
                        .SelectMany(s => s.Columns)
                        .ToArray();

                _controlListViewTable.Add(columns);
                _lastType = type;
            }
            else
            {
                _controlListViewTable.ClearRows();
            }

            _controlListViewTable.Show(result);

            // The earlier selection is restored only if the new result contains it by default
            // equality; otherwise the table's own selection after Show is left as it is.
            if (selected != null)
            {
                if (result.Cast<object>().Contains(selected))
                {
                    _controlListViewTable.Selected = selected;
                }
            }
        }
    }
}
