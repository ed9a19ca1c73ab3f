/*
 * Lets the user check tags from a list. For tags given as having a value, selecting one fills the
 * text box below with its value, and editing that text replaces the list item with a new tag
 * carrying the edited value. GetCheckedTags then returns the checked items, edited ones included.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Dialog zur Auswahl von Merkmalen. Bei Merkmalen mit Wert kann der Wert des markierten
    /// Eintrags bearbeitet werden.
    /// </summary>
    public class DialogSelectTags : FormDialog
    {
        private readonly CheckedListBox _listBox = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
        private readonly TextBox _textBoxValue = new TextBox { Dock = DockStyle.Bottom, Enabled = false };
        private readonly List<Tag> _tagsWithValue = new List<Tag>();
        /// <summary>
        /// Set while the selection handler loads a value into the text box, so that load is not
        /// taken as a user edit.
        /// </summary>
        private bool _updating;

        public DialogSelectTags()
        {
            Text = "Merkmale auswählen";
            ClientSize = new System.Drawing.Size(434, 320);
            _panelContent.Controls.Add(_listBox);
            _panelContent.Controls.Add(_textBoxValue);
            _listBox.SelectedIndexChanged += ListBox_SelectedIndexChanged;
            _textBoxValue.TextChanged += TextBoxValue_TextChanged;
            CanAccept(string.Empty);
        }

        public void Add(Tag[] all, Tag[] withValue)
        {
            // All tags appear in the list; only those also in withValue get an editable value.
            _tagsWithValue.AddRange(withValue);
            _listBox.Items.AddRange(all.Cast<object>().ToArray());
        }

        public IEnumerable<Tag> GetCheckedTags()
        {
            return _listBox.CheckedItems.Cast<Tag>();
        }

        public void SetChecked(Tag[] tags)
        {
            for (int i = 0; i < _listBox.Items.Count; i++)
            {
                _listBox.SetItemChecked(i, tags.Contains((Tag)_listBox.Items[i]));
            }
        }

        private void ListBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            var tag = _listBox.SelectedItem as Tag;
            _updating = true;
            _textBoxValue.Enabled = tag != null && _tagsWithValue.Contains(tag);
            _textBoxValue.Text = _textBoxValue.Enabled ? tag.Value : string.Empty;
            _updating = false;
        }

        private void TextBoxValue_TextChanged(object sender, System.EventArgs e)
        {
            var index = _listBox.SelectedIndex;
            // Nothing is edited without a selected item, or while the selection handler is filling
            // the text box.
            if (_updating || index < 0)
            {
                return;
            }

            var tag = (Tag)_listBox.Items[index];
            // The tag is replaced rather than changed; its name and requested format carry over.
            var edited = new Tag(tag.Name, _textBoxValue.Text) { RequestedFormat = tag.RequestedFormat };
            var isChecked = _listBox.GetItemChecked(index);
            // Registers the new tag so it still has an editable value when it is selected again.
            _tagsWithValue.Add(edited);
            _listBox.Items[index] = edited;
            // Restores the check state read before the replacement, so editing a value does not
            // check or uncheck the tag.
            _listBox.SetItemChecked(index, isChecked);
        }
    }
}
