/*
 * Shows the open standard forms as a single-column list in a topmost window and turns list actions
 * into requests for its owner. The owner adds, renames and removes items through Add, UpdateView
 * and Remove, and each item carries its form in Tag, which every lookup compares against.
 * Selecting or clicking an item activates that form and shows only the context-menu entry that
 * fits its current MDI state. The menu entries then raise DemandSetupMdiParent with the selected
 * form as sender, raise DemandCloseAll, or close the selected form directly. Items can be
 * reordered by dragging one onto another within the list.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.MelnoFen.MdiChildFormsManagement {

  public partial class FormManagement : Form {

    #region Eventdefinition
    
    /// <summary>
    /// Raised with this window as sender when the user asks to close every form; closing is left to
    /// the subscriber.
    /// </summary>
    public event EventHandler DemandCloseAll;

    /// <summary>
    /// Raised with the selected form, not this window, as sender, so the subscriber receives the
    /// form whose MDI state it should toggle.
    /// </summary>
    public event EventHandler DemandSetupMdiParent;

    #endregion

    #region Konstruktoren und Destruktoren

    public FormManagement() {
      InitializeComponent();
      // Benutzeroberfäche verdrahten
      this._listView.MouseClick += ListView_MouseClick;
      this._listView.ItemSelectionChanged += ListView_ItemSelectionChanged;
      this._listView.DragDrop += ListView_DragDrop;
      this._listView.ItemDrag += ListView_ItemDrag;
      this._listView.DragEnter += ListView_DragEnter;
      // Both entries raise the same request, since only one is visible at a time and the receiver
      // decides from MdiParent whether to dock or undock.
      this._menuItemSetAsNoneMdiChild.Click += (e, f) => this.OnDemandSetupMdiParent();
      this._menuItemSetAsMdiChild.Click += (e, f) => this.OnDemandSetupMdiParent();
      // Closes the form directly; with no single selection nothing happens.
      this._menuItemClose.Click += (e, f) => this.GetSelectedForm()?.Close();
      this._menuItemCloseAll.Click += (e, f) => this.OnDemandCloseAll();
    }

    #endregion

    #region Öffentliche Methoden

    public void Add(FormStandard form) {
      // The form is kept in Tag so later lookups can find its item; the shown text is a copy that
      // UpdateView must refresh.
      var listViewItem = new ListViewItem(form.Text) { Tag = form };
      this._listView.Items.Add(listViewItem);
    }

    public void Remove(FormStandard form) {
      ListViewItem listViewItem = this.GetListViewItem(form);
      if (listViewItem.IsNotNull()) {
        this._listView.Items.Remove(listViewItem);
      }
    }

    public void UpdateView(FormStandard form) {
      ListViewItem listViewItem = this.GetListViewItem(form);
      if (listViewItem.IsNotNull()) {
        listViewItem.Text = form.Text;
      }
    }

    #endregion

    #region Private Methoden

    ListViewItem GetItemFromPoint(Point mousePosition) {
      Point location = this._listView.PointToClient(mousePosition);
      return this._listView.GetItemAt(location.X, location.Y);
    }

    ListViewItem GetListViewItem(FormStandard form) {
      // Linear scan matching on Tag; yields null for a form never added, which Remove and
      // UpdateView treat as nothing to do.
      return this._listView.Items.Cast<ListViewItem>().FirstOrDefault(current => current.Tag.Equals(form));
    }

    FormStandard GetSelectedForm() {
      // MultiSelect is off, so this is either the one selected item or nothing.
      if (this._listView.SelectedItems.Count == 1) {
        return this._listView.SelectedItems[0].Tag as FormStandard;
      }
      return null;
    }

    #endregion

    #region Private Ereignisbehandlungsroutinen

    void ListView_DragDrop(object sender, DragEventArgs e) {
      // Only list items started by ItemDrag are accepted; any other drag data is refused.
      if (!e.Data.GetDataPresent(typeof(ListViewItem))) {
        e.Effect = DragDropEffects.None;
        return;
      }
      var sourceItem = (ListViewItem)e.Data.GetData(typeof(ListViewItem));
      var targetItem = this.GetItemFromPoint(new Point(e.X, e.Y));
      // Item under the cursor, or -1 on empty space, which moves the item to the end. Example:
      // items A,B,C, dropping C onto A gives index 0, C is removed and inserted at 0, giving
      // C,A,B.
      int targetIndex = this._listView.Items.IndexOf(targetItem);
      if (targetIndex == -1) {
        targetIndex = this._listView.Items.Count - 1;
      }
      this._listView.Items.Remove(sourceItem);
      this._listView.Items.Insert(targetIndex, sourceItem);
    }

    void ListView_DragEnter(object sender, DragEventArgs e) {
      // Every drag over the list is shown as a move; the data type is checked only on drop.
      e.Effect = DragDropEffects.Move;
    }

    void ListView_ItemDrag(object sender, ItemDragEventArgs e) {
      this._listView.DoDragDrop(e.Item, DragDropEffects.Move);
    }

    void ListView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e) {
      if (e.IsSelected) {
        // Only the newly selected item counts, so a deselection leaves the menu and the active
        // form unchanged.
        this.UpdateVisibleMenuItems((FormStandard)e.Item!.Tag);
      }
    }

    // Behandlung für Öffnen des Kontextmenüs per Maus
    void ListView_MouseClick(object sender, MouseEventArgs e) {
      // A click on an already selected item raises no selection change, so this keeps the menu in
      // step before it opens.
      FormStandard form = this.GetSelectedForm();
      if (form is not null) {
        this.UpdateVisibleMenuItems(form);
      }
    }

    #endregion

    #region Private Methoden

    void OnDemandCloseAll() {
      this.DemandCloseAll?.Invoke(this, EventArgs.Empty);
    }

    void OnDemandSetupMdiParent() {
      var selectedForm = this.GetSelectedForm();
      if (this.GetSelectedForm() is not null) {
        this.DemandSetupMdiParent?.Invoke(selectedForm, EventArgs.Empty);
      }
    }

    #endregion

    #region Private Methoden

    void UpdateVisibleMenuItems(FormStandard form) {
      // Every selection also brings the form to the front.
      form.Activate();
      // Exactly one of the two MDI entries is visible: undock when the form has an MDI parent,
      // dock otherwise.
      this._menuItemSetAsNoneMdiChild.Visible = form.MdiParent.IsNotNull();
      this._menuItemSetAsMdiChild.Visible = form.MdiParent.IsNull();
    }

    #endregion
  }
}
