/*
 * Adds search entries to a host ToolStrip and runs searches through an ISimpleSearch. The two
 * start entries open a FormSearch dialog, store the entered text in SearchText and search, while
 * the continue entry repeats the search with the stored text. An amount search puts a leading "~~"
 * on SearchText before handing it to SimpleSearch, and that prefix is removed again before the
 * text is shown in the dialog or in the not-found message. When NotifyFailedSearch is set, a
 * failed search shows a message box owned by the ToolStrip's form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    public class ComponentSearch : System.ComponentModel.Component
    {
        public ComponentSearch(System.ComponentModel.IContainer container)
        {
            container.Add(this);
            InitializeComponent();

            SearchText = String.Empty;
            NotifyFailedSearch = true;
        }
        public ComponentSearch()
        {
            InitializeComponent();

            SearchText = String.Empty;
            NotifyFailedSearch = true;
        }


        public string FormDetail
        { get; set; }

        [System.ComponentModel.DefaultValue(FormStartPosition.WindowsDefaultLocation)]
        [System.ComponentModel.Category("Behavior")]
        public FormStartPosition FormStartPosition
        { get; set; }

        [System.ComponentModel.Category("Behavior")]
        [System.ComponentModel.Description("Angabe, ob nach fehlgeschlagener Suche eine Mitteilung angezeigt werden soll.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool NotifyFailedSearch
        { get; set; }

        /// <summary>
        /// Set only from the dialog and by SearchAmount; it starts as an empty string, which Search
        /// treats as nothing to search for.
        /// </summary>
        public String SearchText { get; private set; }

        private bool _searchAmount;
        [System.ComponentModel.Category("Behavior")]
        [System.ComponentModel.Description("Angabe, ob die Suche nach einem Betrag unterstützt wird")]
        [System.ComponentModel.DefaultValue(false)]
        public bool SearchAmountSupported
        {
            get { return _searchAmountSupported; }
            set
            {
                _searchAmountSupported = value;
                RebuildToolStrip();
            }
        }

        [System.ComponentModel.DefaultValue(null)]
        [System.ComponentModel.Category("Behavior")]
        public ISimpleSearch SimpleSearch
        { get; set; }

        private ToolStrip _toolStrip;
        [System.ComponentModel.DefaultValue(null)]
        [System.ComponentModel.Category("Behavior")]
        public ToolStrip ToolStrip
        {
            get { return _toolStrip; }
            set
            {
                if (ReferenceEquals(value, _toolStrip))
                { return; }

                _toolStrip = value;
                RebuildToolStrip();
            }
        }

        /// <summary>
        /// Removes the entries before adding them back, so repeated calls leave one of each at the
        /// end of the strip; the amount entry is added only when SearchAmountSupported is true.
        /// </summary>
        private void RebuildToolStrip()
        {
            if (_toolStrip != null)
            {
                _toolStrip.Items.Remove(this._toolStripMenuItemSearchStart);
                if (SearchAmountSupported)
                {
                    _toolStrip.Items.Remove(this._toolStripMenuItemSearchAmountStart);
                }
                _toolStrip.Items.Remove(this._toolStripMenuItemSearchContinue);
            }

            if (_toolStrip != null)
            {
                _toolStrip.Items.Add(this._toolStripMenuItemSearchStart);
                if (SearchAmountSupported)
                {
                    _toolStrip.Items.Add(this._toolStripMenuItemSearchAmountStart);
                }
                _toolStrip.Items.Add(this._toolStripMenuItemSearchContinue);
            }
        }

        public bool Search()
        {
            bool response = false;

            // Without a SimpleSearch, or with empty text, no search runs and the result is false,
            // which also counts as a failed search for the notification.
            if (SimpleSearch != null && !string.IsNullOrEmpty(SearchText))
            {
                response = SimpleSearch.Search(SearchText);
            }

            if (NotifyFailedSearch && !response)
            {
                ShowNotFoundNotification();
            }

            return response;
        }

        public bool SearchAmount()
        {
            // Adds the prefix on every call; InitiateSearch removes a leading one before opening
            // the dialog, so text coming from the dialog gets it added once.
            SearchText = "~~" + SearchText;
            return Search();
        }

        private Point GetStartPositionFormSearch()
        {
            // The cast holds because InitiateSearch calls this only when the strip is a
            // ContextMenuStrip; without a source control the menu's own Location is used.
            ContextMenuStrip parentMenu = (ContextMenuStrip)this._toolStrip;
            return parentMenu.SourceControl?.PointToScreen(parentMenu.SourceControl.Location) ?? parentMenu.Location;
        }

        /// <summary>
        /// Repeats the search with the stored SearchText, prefix included, so F3 after an amount
        /// search searches for the amount again.
        /// </summary>
        private void ContinueSearch(object sender, EventArgs e)
        {
            this.Search();
        }

        private void ShowNotFoundNotification()
        {
            var parentForm = this.ToolStrip?.FindForm();

            // Uses the text without the prefix, and picks the amount message when the last dialog
            // started an amount search.
            var searchText = (_searchAmount && this.SearchText.StartsWith("~~")) ? this.SearchText.Remove(0, "~~".Length) : this.SearchText;
            var message = string.Format(_searchAmount ? Properties.Resources.MessageTextAmountNotFound : Properties.Resources.MessageTextNotFound, searchText);
            var caption = Properties.Resources.MessageCaptionNotFound;

            MessageBox.Show(parentForm, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void ToolStripMenuItemSearchStart_Click(object sender, EventArgs e)
        {
            InitiateSearch(false);
        }

        private void ToolStripMenuItemSearchAmountStart_Click(object sender, EventArgs e)
        {
            InitiateSearch(true);
        }


        private void InitiateSearch(bool searchAmountRequested)
        {
            // Stored for ShowNotFoundNotification, which runs after the dialog closes.
            _searchAmount = searchAmountRequested;
            FormSearch form_search = new FormSearch
            {
                StartPosition = this.FormStartPosition
            };

            if (_searchAmount)
            {
                form_search.Text = Properties.Resources.CaptionSearchAmount;
            }

            //Determine the window location for the search dialog if it is not set by
            //the client of the component.
            if (form_search.StartPosition == FormStartPosition.Manual)
            {
                //Show search dialog centered within the main window if the sender is not a context menu.
                if ((_toolStrip as ContextMenuStrip)?.SourceControl == null)
                {
                    // Also used for a context menu that has no SourceControl, so
                    // GetStartPositionFormSearch is only reached with a ContextMenuStrip.
                    form_search.StartPosition = FormStartPosition.CenterParent;
                }
                //Show search dialog within the parent form at the position where the context menu was opened.
                else if (form_search.StartPosition == FormStartPosition.Manual && this._toolStrip is ContextMenuStrip)
                {
                    form_search.Location = GetStartPositionFormSearch();
                }
            }
            form_search.Details = FormDetail;
            // Removes a prefix left by an earlier amount search so the dialog shows plain text.
            if (this.SearchText.StartsWith("~~"))
            {
                this.SearchText = this.SearchText.Remove(0, "~~".Length);
            }

            form_search.SearchText = this.SearchText;

            // No dialog is shown when SimpleSearch is null; the owner is the ToolStrip's form, so
            // ToolStrip must be set.
            if (SimpleSearch != null && form_search.ShowDialog(this._toolStrip.FindForm()) == DialogResult.OK)
            {
                // Only an OK result stores the text and searches; cancelling keeps the previous
                // SearchText.
                this.SearchText = form_search.SearchText;

                if (_searchAmount)
                {
                    SearchAmount();
                }
                else
                {
                    Search();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the three menu items with the shortcuts Ctrl+F, Ctrl+Shift+F and F3; the amount
        /// item reuses the start item's image.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ComponentSearch));
            this._toolStripMenuItemSearchStart = new System.Windows.Forms.ToolStripMenuItem();
            this._toolStripMenuItemSearchContinue = new System.Windows.Forms.ToolStripMenuItem();
            this._toolStripMenuItemSearchAmountStart = new System.Windows.Forms.ToolStripMenuItem();
            // 
            // _toolStripMenuItemSearchStart
            // 
            this._toolStripMenuItemSearchStart.Image = ((System.Drawing.Image)(resources.GetObject("_toolStripMenuItemSearchStart.Image")));
            this._toolStripMenuItemSearchStart.Name = "_toolStripMenuItemSearchStart";
            this._toolStripMenuItemSearchStart.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F)));
            this._toolStripMenuItemSearchStart.Size = new System.Drawing.Size(170, 22);
            this._toolStripMenuItemSearchStart.Text = "Suchen";
            this._toolStripMenuItemSearchStart.Click += new System.EventHandler(this.ToolStripMenuItemSearchStart_Click);
            // 
            // _toolStripMenuItemSearchAmountStart
            // 
            this._toolStripMenuItemSearchAmountStart.Image = ((System.Drawing.Image)(resources.GetObject("_toolStripMenuItemSearchStart.Image")));
            this._toolStripMenuItemSearchAmountStart.Name = "_toolStripMenuItemSearchAmountStart";
            this._toolStripMenuItemSearchAmountStart.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) | System.Windows.Forms.Keys.F)));
            this._toolStripMenuItemSearchAmountStart.Size = new System.Drawing.Size(206, 22);
            this._toolStripMenuItemSearchAmountStart.Text = "Betrag Suchen";
            this._toolStripMenuItemSearchAmountStart.Click += new System.EventHandler(this.ToolStripMenuItemSearchAmountStart_Click);
            // 
            // _toolStripMenuItemSearchContinue
            // 
            this._toolStripMenuItemSearchContinue.Image = ((System.Drawing.Image)(resources.GetObject("_toolStripMenuItemSearchContinue.Image")));
            this._toolStripMenuItemSearchContinue.Name = "_toolStripMenuItemSearchContinue";
            this._toolStripMenuItemSearchContinue.ShortcutKeys = System.Windows.Forms.Keys.F3;
            this._toolStripMenuItemSearchContinue.Size = new System.Drawing.Size(206, 22);
            this._toolStripMenuItemSearchContinue.Text = "Weitersuchen";
            this._toolStripMenuItemSearchContinue.Click += new System.EventHandler(this.ContinueSearch);
        }

        private System.ComponentModel.IContainer components;
        private ToolStripMenuItem _toolStripMenuItemSearchStart;
        private ToolStripMenuItem _toolStripMenuItemSearchAmountStart;
        private ToolStripMenuItem _toolStripMenuItemSearchContinue;
        private bool _searchAmountSupported;
    }
}
