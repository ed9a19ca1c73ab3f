using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// One tag box: a combo box for the tag text and a button that is "+" in Add mode and "-" in
    /// Delete mode. Both tag collections are shared with the owning ControlTags, so changes made
    /// here are seen by every sibling box.
    /// </summary>
    public class ControlTag : ControlStandard
    {
        private ActionMode _actionMode;
        /// <summary>
        /// Last tag committed to this box; Leave compares the combo text against it so an unchanged
        /// text does not fire Changed again.
        /// </summary>
        private string _initializedTag = string.Empty;
        private ObservableCollection<string> _tagsAvailable;
        private ObservableCollection<string> _tagsNotAssigned;

        public ControlTag()
        {
            InitializeComponent();
            _actionMode = ActionMode.Add;
            _buttonAction.Click += ButtonAction_Click;
            _comboBoxTags.Leave += ComboBoxTags_Leave;
        }

        public event EventHandler CreateControlTag;
        public event EventHandler DeleteTag;

        /// <summary>
        ///     Gets the width of 'ButtonAction'.
        /// </summary>
        /// <value>
        ///     The width of 'ButtonAction'.
        /// </value>
        public int ButtonWidth => _buttonAction.Width;

        private void OnCreateControlTag()
        {
            // Without a subscriber the box stays in Add mode, because the switch to Delete happens
            // only after the event has been raised.
            if (CreateControlTag != null)
            {
                CreateControlTag(this, EventArgs.Empty);
                // The new empty box takes over the "+" role, so this box now offers removal of its
                // tag.
                _actionMode = ActionMode.Delete;
                SetupActionMode();
            }
        }

        private void OnDeleteTag()
        {
            // Delete is ignored while the text is empty or whitespace, so an empty last box cannot
            // remove itself.
            if (DeleteTag != null && GetIsTagSelected())
            {
                DeleteTag(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Handles the Click event of the _buttonAction control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void ButtonAction_Click(object sender, EventArgs e)
        {
            if (_actionMode == ActionMode.Add)
            {
                // With no text yet, the first click only opens the dropdown; a second click with
                // text present creates the next box.
                if (string.IsNullOrEmpty(GetSelectedTag()))
                {
                    _comboBoxTags.Enabled = true;
                    _comboBoxTags.Focus();
                    _comboBoxTags.DroppedDown = true;
                }
                else
                {
                    OnCreateControlTag();
                }
            }
            else if (_actionMode == ActionMode.Delete)
            {
                OnDeleteTag();
            }
        }

        /// <summary>
        /// The event is handled by means of the comboBox leave event. PropertyChanged is not possible because the TextBox 
        /// of the comboBox does not notify the comboBox of property value changes.
        /// Handles the Leave event of the ComboBoxTags control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void ComboBoxTags_Leave(object sender, EventArgs e)
        {
            // An untouched text is skipped. Otherwise a text unknown to _tagsAvailable is
            // registered as a new tag, and a known one is taken as a pick from the unassigned
            // list.
            if (GetSelectedTag() != _initializedTag)
            {
                if (GetIsNewTag())
                {
                    HandleTagAdded();
                }
                else
                {
                    HandleSelectionChanged();
                }
            }
        }

        /// <summary>
        /// Handles the CollectionChanged event of the _tagsNotAssigned control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void TagsNotAssigned_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are mirrored into the combo list. Reset, Replace and Move are
            // ignored, so clearing the shared collection leaves the combo items as they are.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                AddTags(e.NewItems);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                RemoveTags(e.OldItems);
            }
        }

        /// <summary>
        /// Gets the selected tag.
        /// </summary>
        /// <returns>The text of the comboBox.</returns>
        public string GetSelectedTag()
        {
            return _comboBoxTags.Text;
        }

        /// <summary>
        /// An empty string resets the box to Add mode. A non-empty tag must already be in
        /// _tagsAvailable, so SetTagsAvailable must run first or this throws on a null collection.
        /// </summary>
        public void Set(string tag)
        {
            if (tag == null)
            {
                throw new ArgumentNullException(nameof(tag));
            }

            if (!string.IsNullOrEmpty(tag))
            {
                if (!_tagsAvailable.Contains(tag))
                {
                    throw new ArgumentException(@"Unbekanntes Tag", nameof(tag));
                }

                // The combo list is rebuilt so the assigned tag is present even though it is no
                // longer in the unassigned list.
                UpdateComboBoxTags(tag);
                _comboBoxTags.Selected = tag;
            }
            else
            {
                _comboBoxTags.Text = tag;
            }

            // The baseline is updated here so the following Leave does not treat the programmatic
            // value as a user edit.
            _initializedTag = tag;
            _actionMode = string.IsNullOrEmpty(tag) ? ActionMode.Add : ActionMode.Delete;
            SetupActionMode();
        }

        public void SetTagsAvailable(ObservableCollection<string> tags)
        {
            if (tags == null)
            {
                throw new ArgumentNullException(nameof(tags));
            }

            _tagsAvailable = tags;
        }

        /// <summary>
        /// The subscription is added without removing an earlier one, so calling this twice on one
        /// box handles each change twice.
        /// </summary>
        public void SetTagsNotAssigned(ObservableCollection<string> tags)
        {
            if (tags == null)
            {
                throw new ArgumentNullException(nameof(tags));
            }

            _tagsNotAssigned = tags;
            InitializeComboBoxTags();
            _tagsNotAssigned.CollectionChanged += TagsNotAssigned_CollectionChanged;
        }

        /// <summary>
        /// Adds the tags to the comboBox.
        /// </summary>
        /// <param name="tags">The tags.</param>
        private void AddTags(IList tags)
        {
            foreach (var tag in tags)
            {
                // The Contains check keeps the combo list free of duplicates when the same tag
                // arrives from several sources.
                if (!_comboBoxTags.Contains(tag))
                {
                    _comboBoxTags.Add(tag, Array.Empty<string>());
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the selected tag is not yet available.
        /// </summary>
        private bool GetIsNewTag()
        {
            // A new tag is one missing from _tagsAvailable, not from the unassigned list; an empty
            // text also counts as new when it is not available.
            return !_tagsAvailable.Contains(GetSelectedTag());
        }

        /// <summary>
        /// Gets a value indicating whether a tag is selected.
        /// </summary>
        private bool GetIsTagSelected()
        {
            return !string.IsNullOrWhiteSpace(GetSelectedTag());
        }

        private void HandleSelectionChanged()
        {
            string tag = GetSelectedTag();
            // Removing the tag from the shared collection raises CollectionChanged, which drops it
            // from every sibling's combo list.
            _tagsNotAssigned.Remove(tag);
            UpdateComboBoxTags(tag);
            _comboBoxTags.Selected = tag;
            // _initializedTag is set only after the shared removal, so the picked tag stays the
            // baseline for the next Leave.
            _initializedTag = tag;

            OnChanged();
        }

        private void HandleTagAdded()
        {
            string tag = GetSelectedTag();

            // A new tag is added to the available set only. It is never placed in _tagsNotAssigned
            // and _initializedTag is left unchanged.
            if (!_tagsAvailable.Contains(tag))
            {
                _tagsAvailable.Add(tag);
                OnChanged();
            }
        }

        /// <summary>
        /// Initializes the comboBoxTags.
        /// </summary>
        private void InitializeComboBoxTags()
        {
            _comboBoxTags.Clear();
            AddTags(_tagsNotAssigned);
        }

        /// <summary>
        /// Removes the tags from comboBox.
        /// </summary>
        /// <param name="tags">The tags.</param>
        private void RemoveTags(IList tags)
        {
            foreach (var value in tags)
            {
                if (_comboBoxTags.Contains(value))
                {
                    _comboBoxTags.Remove(value);
                }
            }
        }

        /// <summary>
        /// Setups the caption.
        /// </summary>
        private void SetupActionMode()
        {
            // Every mode switch re-enables the combo box, which the designer creates disabled
            // until first use.
            _comboBoxTags.Enabled = true;

            if (_actionMode == ActionMode.Add)
            {
                _buttonAction.Text = @"+";
            }
            else if (_actionMode == ActionMode.Delete)
            {
                _buttonAction.Text = @"-";
            }
        }

        /// <summary>
        /// Updates the tags in comboBox.
        /// </summary>
        /// <param name="tag">The tag.</param>
        private void UpdateComboBoxTags(string tag)
        {
            // Order matters: the box's own tag is added first, so it is at the top ahead of the
            // unassigned tags.
            _comboBoxTags.Clear();
            AddTags(new[] { tag });
            AddTags(_tagsNotAssigned);
        }



        private System.ComponentModel.IContainer components = null;
        private Panel _panelRigth;
        private Button _buttonAction;
        private Panel _panelleft;
        private ComboBoxMelnoFen _comboBoxTags;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._panelRigth = new System.Windows.Forms.Panel();
            this._buttonAction = new System.Windows.Forms.Button();
            this._panelleft = new System.Windows.Forms.Panel();
            this._comboBoxTags = new LanvaVan.MelnoFen.Lib.ComboBoxMelnoFen();
            this._panelRigth.SuspendLayout();
            this._panelleft.SuspendLayout();
            this.SuspendLayout();
            // 
            // _panelRigth
            // 
            this._panelRigth.Controls.Add(this._buttonAction);
            this._panelRigth.Dock = DockStyle.Right;
            this._panelRigth.Location = new System.Drawing.Point(76, 0);
            this._panelRigth.Name = "_panelRigth";
            this._panelRigth.Size = new System.Drawing.Size(24, 24);
            this._panelRigth.TabIndex = 0;
            // 
            // _buttonAction
            // 
            this._buttonAction.Dock = DockStyle.Fill;
            this._buttonAction.Location = new System.Drawing.Point(0, 0);
            this._buttonAction.Name = "_buttonAction";
            this._buttonAction.Size = new System.Drawing.Size(24, 24);
            this._buttonAction.TabIndex = 1;
            this._buttonAction.Text = "+";
            this._buttonAction.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this._buttonAction.UseVisualStyleBackColor = true;
            // 
            // _panelleft
            // 
            this._panelleft.Controls.Add(this._comboBoxTags);
            this._panelleft.Dock = DockStyle.Fill;
            this._panelleft.Location = new System.Drawing.Point(0, 0);
            this._panelleft.Name = "_panelleft";
            this._panelleft.Size = new System.Drawing.Size(76, 24);
            this._panelleft.TabIndex = 1;
            // 
            // _comboBoxTags
            // 
            this._comboBoxTags.Alignments = new C1.Win.C1List.AlignHorzEnum[] {
        C1.Win.C1List.AlignHorzEnum.Left};
            this._comboBoxTags.Captions = new string[] {
        "Tags"};
            this._comboBoxTags.DisplayLimit = 0;
            this._comboBoxTags.Dock = DockStyle.Fill;
            this._comboBoxTags.DropDownWidth = 200;
            this._comboBoxTags.Enabled = false;
            this._comboBoxTags.Location = new System.Drawing.Point(0, 0);
            this._comboBoxTags.Name = "_comboBoxTags";
            this._comboBoxTags.Padding = new System.Windows.Forms.Padding(0, 0, 4, 0);
            this._comboBoxTags.SelectedIndex = -1;
            this._comboBoxTags.Size = new System.Drawing.Size(76, 24);
            this._comboBoxTags.TabIndex = 0;
            this._comboBoxTags.Widths = new int[] {
        100};
            // 
            // ControlTag
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._panelleft);
            this.Controls.Add(this._panelRigth);
            this.Name = "ControlTag";
            this.Size = new System.Drawing.Size(100, 24);
            this._panelRigth.ResumeLayout(false);
            this._panelleft.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
