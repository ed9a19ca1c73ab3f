/*
 * Wraps a text box with a docked label that shows a fixed prefix. Value is the text box content
 * only, without the prefix, and the other properties pass straight through to the text box.
 */
using System;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary> Eingabe einer Nummer mit einem festen, vorangestellten Präfix. </summary>
    public class ControlNumber : UserControl
    {
        private readonly Label _labelPrefix = new Label { Dock = DockStyle.Left, AutoSize = true, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
        private readonly TextBox _textBox = new TextBox { Dock = DockStyle.Fill };

        public event EventHandler Changed;

        public ControlNumber()
        {
            // The label is added last, so it docks left first and the text box then fills the
            // remaining width.
            Controls.Add(_textBox);
            Controls.Add(_labelPrefix);
            // Sized to one line of the text box.
            Height = _textBox.PreferredHeight;
            // Re-raised with this control as sender, so handlers see ControlNumber rather than the
            // inner text box.
            _textBox.TextChanged += (sender, e) => Changed?.Invoke(this, EventArgs.Empty);
            // Forwards keys typed in the text box to this control's own KeyDown handlers.
            _textBox.KeyDown += (sender, e) => OnKeyDown(e);
        }

        public int MaxLength
        {
            get => _textBox.MaxLength;
            set => _textBox.MaxLength = value;
        }

        public string Prefix
        {
            get => _labelPrefix.Text;
            set => _labelPrefix.Text = value;
        }

        public bool ReadOnly
        {
            get => _textBox.ReadOnly;
            set => _textBox.ReadOnly = value;
        }

        public int SelectionLength
        {
            get => _textBox.SelectionLength;
            set => _textBox.SelectionLength = value;
        }

        public int SelectionStart
        {
            get => _textBox.SelectionStart;
            set => _textBox.SelectionStart = value;
        }

        public string Value
        {
            get => _textBox.Text;
            set => _textBox.Text = value;
        }

        public void Clear()
        {
            _textBox.Clear();
        }
    }
}
