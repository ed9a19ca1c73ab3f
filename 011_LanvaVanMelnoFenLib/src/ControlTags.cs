/*
 * Lays out a horizontal row of ControlTag editors in a table layout panel and keeps the row in
 * step with two shared observable collections: tags known at all, and tags not yet chosen by any
 * editor. SetTagsAvailable fills the known list. SetTagsAssigned then derives the not-assigned
 * list as known minus assigned and builds the editors, so the known list must be set first for
 * that difference to be right. Every editor receives the same two collection instances, so a tag
 * one editor takes from or returns to the not-assigned list appears in or leaves the other
 * editors' drop-downs. Editor events for creating, deleting and changing come back here, where
 * columns are added, removed and resized and Changed is raised.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    public class ControlTags : ControlStandard
    {
        private const int _MAX_LENGTH_TAGS_DEFAULT = 255;
        private const int _ROW_INDEX = 0;
        /// <summary>
        /// Taken from the designer's first column (128) and used both as the minimum editor width
        /// and as the width given to a column when it becomes an editor column.
        /// </summary>
        private readonly float _defaultColumnSize;
        private readonly ObservableCollection<string> _tagsAvailable = new ObservableCollection<string>();
        private readonly ObservableCollection<string> _tagsNotAssigned = new ObservableCollection<string>();
        private readonly Random _random = new Random();
        public ControlTags()
        {
            InitializeComponent();
            MaxLengthTags = _MAX_LENGTH_TAGS_DEFAULT;
            _defaultColumnSize = _tableLayoutPanel.ColumnStyles[0].Width;
        }

        /// <summary>
        /// Tags are joined with single spaces before measuring: "ab" and "cde" give "ab cde",
        /// length 6, which is checked against MaxLengthTags (255 by default).
        /// </summary>
        public bool AreTagsValid => string.Join(" ", GetSelectedTags()).Length <= MaxLengthTags;

        public int MaxLengthTags { get; set; }

        public IEnumerable<string> GetSelectedTags()
        {
            // Reads each editor's current combo text, so the trailing empty editor and any blank
            // text do not count as tags.
            return _tableLayoutPanel.Controls.OfType<ControlTag>()
                                             .Select(c => c.GetSelectedTag())
                                             .WhereNot(string.IsNullOrWhiteSpace);
        }

        public void SetTagsAssigned(string[] tags)
        {
            Condition.ArgumentIsNotNull(tags, nameof(tags));
            Condition.ArgumentIs(tags, ts => ts.All(t => t != null), nameof(tags), "");

            // The not-assigned list is rebuilt before the editors are set up, because each editor
            // fills its drop-down from that list when it is initialized.
            InitalizeTagsNotAssigned(tags);
            SuspendLayout();
            InitializeTagControls(tags);
            SetColumnWidthControlTags();
            ResumeLayout(true);
        }

        public void SetTagsAvailable(string[] tags)
        {
            if (tags == null)
            {
                throw new ArgumentNullException(nameof(tags));
            }

            if (tags.HasAnyElementIsNull())
            {
                throw new ArgumentException(nameof(tags));
            }

            _tagsAvailable.Clear();
            _tagsAvailable.AddRange(tags);
        }

        private void AddControl(string tag)
        {
            // The current last column is turned into an absolute editor column and a new AutoSize
            // column is appended, which stays empty as a filler. Starting from the designer's two
            // columns, column 1 becomes absolute 128, column 2 is added, ColumnCount becomes 3 and
            // the new editor goes into column 1.
            CustomizeLastColumn();
            _tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            _tableLayoutPanel.ColumnCount = _tableLayoutPanel.ColumnStyles.Count;

            var column = _tableLayoutPanel.ColumnCount - 2;
            var control = CreateControlTag();
            _tableLayoutPanel.Controls.Add(control, column, _ROW_INDEX);

            Initialize(control);
            // Set must follow Initialize, because Set checks the tag against the available list
            // that Initialize hands over, and it throws for a non-empty tag not in that list.
            control.Set(tag);
        }

        private void ControlTag_Changed(object sender, EventArgs e)
        {
            OnChanged();
        }

        /// <summary>
        /// Raised by an editor in add mode whose text is not empty; it appends a fresh empty editor
        /// for the next tag.
        /// </summary>
        private void ControlTag_CreateControlTag(object sender, EventArgs e)
        {
            SuspendLayout();
            AddControl(string.Empty);
            SetColumnWidthControlTags();
            ResumeLayout(true);
        }

        private void ControlTag_DeleteTag(object sender, EventArgs e)
        {
            var control = (ControlTag)sender;

            // Only tags in the available list are returned to the not-assigned pool.
            if (_tagsAvailable.Contains(control.GetSelectedTag()))
            {
                _tagsNotAssigned.Add(control.GetSelectedTag());
            }

            var index = _tableLayoutPanel.GetColumn(control);

            // The rightmost editor is cleared instead of removed, so the row always keeps an
            // editor for entering a tag.
            if (GetIsLastControlColumn(index))
            {
                control.Set(string.Empty);
            }
            else
            {
                RemoveControl(control);
            }

            OnChanged();
        }

        private ControlTag CreateControlTag()
        {
            return new ControlTag
            {
                Name = GetControlName(),
                Margin = new Padding(0, 3, 4, 0),
                Dock = DockStyle.Fill
            };
        }

        private void CustomizeLastColumn()
        {
            var lastColumnIndex = _tableLayoutPanel.ColumnCount - 1;
            _tableLayoutPanel.ColumnStyles[lastColumnIndex].SizeType = SizeType.Absolute;
            _tableLayoutPanel.ColumnStyles[lastColumnIndex].Width = _defaultColumnSize;
        }

        private int GetColumnIndex(ControlTag control)
        {
            return _tableLayoutPanel.GetCellPosition(control).Column;
        }

        private string GetControlName()
        {
            // The number is drawn from 2 to 999, because the upper bound of Random.Next is
            // exclusive.
            return "_controlTag" + _random.Next(2, 1000).ToString();
        }

        private int GetControlWidth(ControlTag control)
        {
            // Text width plus button width plus a fixed 22 pixels, raised to at least the default
            // width: with text 40 and button 24 the sum 86 becomes 128.
            var width = TextRenderer.MeasureText(control.GetSelectedTag(), control.Font).Width
                        + control.ButtonWidth
                        + 22;
            
            return Convert.ToSingle(width) < _defaultColumnSize ? (int)_defaultColumnSize : width;
        }

        private ControlTag GetFirstControlTag()
        {
            // First throws if the panel holds no ControlTag; the designer places one in column 0.
            return _tableLayoutPanel.Controls.OfType<ControlTag>().First();
        }

        private bool GetIsLastControlColumn(int index)
        {
            // Editors occupy columns 0 to ColumnCount-2, because the last column is the empty
            // filler.
            return index == (_tableLayoutPanel.ColumnCount - 2);
        }

        private IEnumerable<string> GetTagsNotAssigned(IEnumerable<string> assigned)
        {
            // Except also drops duplicate entries from the available list.
            return _tagsAvailable.Except(assigned);
        }

        private void InitalizeTagsNotAssigned(IEnumerable<string> assigned)
        {
            _tagsNotAssigned.Clear();
            _tagsNotAssigned.AddRange(GetTagsNotAssigned(assigned));
        }

        private void Initialize(ControlTag control)
        {
            control.SetTagsAvailable(_tagsAvailable);
            control.SetTagsNotAssigned(_tagsNotAssigned);
            control.Changed += ControlTag_Changed;
            control.CreateControlTag += ControlTag_CreateControlTag;
            control.DeleteTag += ControlTag_DeleteTag;
        }

        private void InitializeTagControls(string[] tags)
        {
            var control = GetFirstControlTag();
            Initialize(control);

            // With an empty array the first editor is initialized but not Set. With ["a","b"] the
            // columns become a, b, an empty editor, and the filler.
            if (tags.Any())
            {
                var tag = tags.ElementAt(0);
                control.Set(tag);

                foreach (var tag2 in tags.Skip(1))
                {
                    AddControl(tag2);
                }

                AddControl(string.Empty);
            }
        }

        private void ReOrderControls(int start)
        {
            // The removed editor's column is already vacant, so each editor to its right moves one
            // column left. The loop stops before the filler column, which holds no control.
            for (int i = start; i < _tableLayoutPanel.ColumnCount - 1; i++)
            {
                _tableLayoutPanel.SetColumn(_tableLayoutPanel.GetControlFromPosition(i, _ROW_INDEX), i - 1);
            }
        }

        private void RemoveColumn(int index)
        {
            // The style is removed only after the shift, so the remaining styles line up with the
            // editors and the filler stays last.
            _tableLayoutPanel.ColumnStyles.RemoveAt(index);
            _tableLayoutPanel.ColumnCount = _tableLayoutPanel.ColumnStyles.Count;
        }

        private void RemoveControl(ControlTag control)
        {
            var index = _tableLayoutPanel.GetColumn(control);
            SuspendLayout();
            _tableLayoutPanel.Controls.Remove(control);
            ReOrderControls(index + 1);
            RemoveColumn(index);
            SetColumnWidthControlTags();
            ResumeLayout(true);
            // Handlers are detached before disposal so the removed editor no longer calls back
            // into this control.
            control.DeleteTag -= ControlTag_DeleteTag;
            control.CreateControlTag -= ControlTag_CreateControlTag;
            control.Changed -= ControlTag_Changed;
            control.Dispose();
        }

        private void SetColumnWidthControlTags()
        {
            // Editors with empty text keep their column's current width.
            foreach (var control in _tableLayoutPanel.Controls.OfType<ControlTag>().Where(control => !string.IsNullOrEmpty(control.GetSelectedTag())))
            {
                SetWidthControlTag(control);
            }
        }

        private void SetWidthControlTag(ControlTag control)
        {
            var index = GetColumnIndex(control);
            _tableLayoutPanel.ColumnStyles[index].Width = GetControlWidth(control);
        }




        private System.ComponentModel.IContainer components = null;
        private TableLayoutPanel _tableLayoutPanel;
        private ControlTag _controlTag1;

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
            this._tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._controlTag1 = new LanvaVan.MelnoFen.Lib.ControlTag();
            this._tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _tableLayoutPanel
            // 
            this._tableLayoutPanel.ColumnCount = 2;
            this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 128F));
            this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._tableLayoutPanel.Controls.Add(this._controlTag1, 0, 0);
            this._tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._tableLayoutPanel.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.AddColumns;
            this._tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this._tableLayoutPanel.Name = "_tableLayoutPanel";
            this._tableLayoutPanel.RowCount = 2;
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._tableLayoutPanel.Size = new System.Drawing.Size(136, 25);
            this._tableLayoutPanel.TabIndex = 0;
            // 
            // _controlTag1
            // 
            this._controlTag1.ContextMain = null;
            this._controlTag1.DefaultContextMenuStrip = null;
            this._controlTag1.Dock = System.Windows.Forms.DockStyle.Fill;
            this._controlTag1.Location = new System.Drawing.Point(0, 3);
            this._controlTag1.Margin = new System.Windows.Forms.Padding(0, 3, 4, 0);
            this._controlTag1.Name = "_controlTag1";
            this._controlTag1.Size = new System.Drawing.Size(124, 21);
            this._controlTag1.TabIndex = 0;
            // 
            // ControlTags
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._tableLayoutPanel);
            this.Name = "ControlTags";
            this.Size = new System.Drawing.Size(136, 25);
            this._tableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
