/*
 * Wraps a labelled combo box that lets the user pick one report template from a supplied list. Add
 * fills the list and preselects its first entry. Every change of selection in the combo box is
 * passed on through OnChanged as this control's own change notification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    public class ControlChoiceReportTemplate : ControlStandard
    {
        #region Fields

        private IContainer components;
        private TableLayoutPanel _tableLayoutPanel;
        private Label _labelReportTemplate;
        private ComboBoxVisibleUniqueObjectExtended _comboBoxReportTemplate;

        #endregion Fields

        #region Constructors

        public ControlChoiceReportTemplate()
        {
            InitializeComponent();

            _comboBoxReportTemplate.SelectedChanged += (a, b) => OnChanged();
        }

        #endregion Constructors

        #region Properties

        public bool IsSelected => _comboBoxReportTemplate.Selected != null;
        /// <summary>
        /// Null when nothing is selected or when the selected object is not an IReportTemplate, so
        /// callers should check IsSelected or null first.
        /// </summary>
        public IReportTemplate Selected => _comboBoxReportTemplate.Selected as IReportTemplate;

        #endregion Properties

        #region Methods

        public void Add(IEnumerable<IReportTemplate> templates)
        {
            if (templates.HasAnyElementIsNull()) { throw new ArgumentException($"{nameof(templates)}.{nameof(IEnumerableExtension.HasAnyElementIsNull)}()"); }

            _comboBoxReportTemplate.Add(templates);
            // Preselects the first template; for an empty sequence this is null and IsSelected
            // stays false.
            _comboBoxReportTemplate.Selected = templates.FirstOrDefault();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this._tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._labelReportTemplate = new System.Windows.Forms.Label();
            this._comboBoxReportTemplate = new ComboBoxVisibleUniqueObjectExtended();
            this._tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _tableLayoutPanel
            // 
            this._tableLayoutPanel.ColumnCount = 2;
            this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 104F));
            this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this._tableLayoutPanel.Controls.Add(this._labelReportTemplate, 0, 0);
            this._tableLayoutPanel.Controls.Add(this._comboBoxReportTemplate, 1, 0);
            this._tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._tableLayoutPanel.Name = "_tableLayoutPanel";
            this._tableLayoutPanel.RowCount = 2;
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._tableLayoutPanel.Size = new System.Drawing.Size(370, 23);
            this._tableLayoutPanel.TabIndex = 0;
            // 
            // _labelReportTemplate
            // 
            this._labelReportTemplate.Dock = System.Windows.Forms.DockStyle.Fill;
            this._labelReportTemplate.Location = new System.Drawing.Point(0, 0);
            this._labelReportTemplate.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this._labelReportTemplate.Name = "_labelReportTemplate";
            this._labelReportTemplate.Size = new System.Drawing.Size(104, 20);
            this._labelReportTemplate.TabIndex = 7;
            this._labelReportTemplate.Text = "Druckvorlage:";
            this._labelReportTemplate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _comboBoxReportTemplate
            // 
            this._comboBoxReportTemplate.Dock = System.Windows.Forms.DockStyle.Fill;
            this._comboBoxReportTemplate.Location = new System.Drawing.Point(104, 0);
            this._comboBoxReportTemplate.Margin = new System.Windows.Forms.Padding(0);
            this._comboBoxReportTemplate.MinDropDownWidth = 200;
            this._comboBoxReportTemplate.Name = "_comboBoxReportTemplate";
            this._comboBoxReportTemplate.SelectedIndex = -1;
            this._comboBoxReportTemplate.Size = new System.Drawing.Size(266, 24);
            this._comboBoxReportTemplate.TabIndex = 8;
            // 
            // ControlChoiceReportTemplate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._tableLayoutPanel);
            this.Name = "ControlChoiceReportTemplate";
            this.Size = new System.Drawing.Size(370, 23);
            this._tableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion Methods
    }
}
