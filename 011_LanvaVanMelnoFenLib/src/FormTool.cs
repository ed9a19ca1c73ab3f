/*
 * Builds a borderless-taskbar tool window whose content panel fills everything above a 20-pixel
 * details line; subclasses place their controls in the protected panel, and Details reads or
 * writes the line's text.
 */
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary> Kleines Werkzeugfenster mit Inhaltsbereich und einer Zeile für Details. </summary>
    public class FormTool : Form
    {
        protected Panel _panelContent;
        private readonly Label _labelDetails;

        public FormTool()
        {
            _panelContent = new Panel { Dock = DockStyle.Fill, Name = "_panelContent" };
            _labelDetails = new Label { Dock = DockStyle.Bottom, AutoSize = false, Height = 20 };
            // The label is added after the fill panel so WinForms docks it to the bottom first and
            // the panel fills only the space left.
            Controls.Add(_panelContent);
            Controls.Add(_labelDetails);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ShowInTaskbar = false;
        }

        public string Details
        {
            get => _labelDetails.Text;
            set => _labelDetails.Text = value;
        }
    }
}
