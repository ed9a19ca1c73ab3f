/*
 * A ToolStrip whose single drop-down button lists the saved user views of the form in Form,
 * followed by five fixed commands for managing them. Each view is a menu item with the view object
 * in its Tag, and GetExistingUserViews reads the views back by scanning those Tags. The add, edit,
 * remove and remove-all handlers show a dialog or a confirmation, call the Form and then update
 * the menu. Add and edit finish by rebuilding the whole drop-down through ReorderUserViews. Form
 * must be set before the edit, remove, save or view-selection handlers run, because they
 * dereference it with the null-forgiving operator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.MelnoFen.Lib.Properties;

namespace LanvaVan.MelnoFen.Lib;

public class ToolStripManagementFormUserSettings : ToolStrip
{
	/// <summary>
	/// Item names used by GetToolStripMenuItem(string) to find the fixed commands; each must stay
	/// unique, since Single throws on zero or several matches.
	/// </summary>
	private const string _NAME_MENU_ITEM_SAVE_CURRENT_USER_VIEW = "save_current_user_view";
	private const string _NAME_MENU_ITEM_ADD_VIEW               = "add_view";
	private const string _NAME_MENU_ITEM_EDIT_VIEW_DATA         = "edit_view_data";
	private const string _NAME_MENU_ITEM_REMOVE_VIEW            = "remove_view";
	private const string _NAME_MENU_ITEM_REMOVE_ALL_VIEWS       = "remove_all_views";

	#region object members
	/// <summary>
	/// Holds both the view items and the command items; views are inserted at index 0, so they sit
	/// above the commands.
	/// </summary>
	private readonly ToolStripDropDownButton _dropDownButton = new ();
	#endregion

	public ToolStripManagementFormUserSettings ()
	{
		InitializeComponent ();
		InitializeToolStrip ();
	}

	/// <summary>
	/// The container is added to before initialization, so a null container throws before any item
	/// exists.
	/// </summary>
	public ToolStripManagementFormUserSettings (IContainer container)
	{
		container.Add (this);
		InitializeComponent ();
		InitializeToolStrip ();
	}

	/// <summary>
	/// Null when Form is unset or when no view is selected.
	/// </summary>
	private INumberNameDescriptionObject? CurrentView => Form?.CurrentUserView;

	[DefaultValue (null)]
	[Category ("Behavior")]
	public ISettingsFormUserViews? Form { get; set; }
	
	/// <summary>
	/// Inserts at index 0, so the item added last appears first. The item starts checked only when
	/// the view is the same reference as the current view. Line feeds in the tooltip are replaced
	/// by spaces.
	/// </summary>
	public void AddOnTop (INumberNameDescriptionObject numberNameDescriptionObject)
	{
		ToolStripMenuItem toolStripMenuItem = new (numberNameDescriptionObject.ToString ())
		{
			AutoToolTip  = true,
			ToolTipText  = numberNameDescriptionObject.Description.ReplaceLineFeeds (" "),
			Tag          = numberNameDescriptionObject,
			CheckOnClick = true
		};
		if (CurrentView == numberNameDescriptionObject) toolStripMenuItem.CheckState = CheckState.Checked;
		toolStripMenuItem.Click += MenuItemUserView_Click;
		_dropDownButton.DropDownItems.Insert (0, toolStripMenuItem);
	}

	/// <summary>
	/// In edit mode the dialog is prefilled with the current view; in create mode only its
	/// description is copied. Existing views are passed so unique numbers can be enforced. On OK a
	/// new data object is returned, never the current one; on cancel the result is null.
	/// </summary>
	private INumberNameDescriptionObject? DialogUserViewData (bool edit)
	{
		FormNumberNameDescriptionObject formNumberNameDescriptionObject = new ()
		{
			Text                  = edit ? Resources.FormCaptionEditUserView : Resources.FormCaptionCreateUserView,
			StatusTextCanAcceptCreate = Resources.StatusTextCanAcceptCreateUserView,
			StatusTextCanAcceptEdit   = Resources.StatusTextCanAcceptEditUserView
		};
		formNumberNameDescriptionObject.SetNumberOfLinesTextboxDescription (3);
		if (Form!.CurrentUserView != null)
		{
			if (edit) formNumberNameDescriptionObject.Current                  = Form.CurrentUserView;
			else formNumberNameDescriptionObject.DisplayDescription = Form.CurrentUserView.Description;
		}

		formNumberNameDescriptionObject.Add (GetExistingUserViews ());
		formNumberNameDescriptionObject.EnforceUniqueNumber = true;
		return formNumberNameDescriptionObject.ShowDialog () == DialogResult.OK ? new NumberNameDescriptionData (formNumberNameDescriptionObject.DisplayNumber, formNumberNameDescriptionObject.DisplayName, formNumberNameDescriptionObject.DisplayDescription, true, true) : null;
	}

	/// <summary>
	/// Enabled states are recomputed on each click, so they reflect views added or removed since
	/// the last click.
	/// </summary>
	private void DropDownButton_Click (object? sender, EventArgs e)
	{
		UpdateMenuItemManagementVisible ();
	}

	private bool ExistsAnyUserView () => GetExistingUserViews ().Any ();

	/// <summary>
	/// Yields only items whose Tag is a view, in menu order, which skips the command items.
	/// </summary>
	private IEnumerable<INumberNameDescriptionObject> GetExistingUserViews ()
	{
		foreach (object dropDownItem in _dropDownButton.DropDownItems)
		{
			if (dropDownItem is not ToolStripMenuItem {Tag: INumberNameDescriptionObject eNumberNameDescriptionObject})
				continue;

			yield return eNumberNameDescriptionObject!;
		}
	}

	private ToolStripMenuItem GetToolStripMenuItem (string name) => _dropDownButton.DropDownItems.OfType<ToolStripMenuItem> ().Single (i => i.Name == name);

	/// <summary>
	/// Matches by reference, so it finds an item only while its Tag is that exact object.
	/// </summary>
	private ToolStripMenuItem GetToolStripMenuItem (INumberNameDescriptionObject userView) => _dropDownButton.DropDownItems.OfType<ToolStripMenuItem> ().Single (i => i.Tag is INumberNameDescriptionObject eNumberNameDescriptionObject && eNumberNameDescriptionObject == userView);

	/// <summary>
	/// Called by the constructors and again by ReorderUserViews after the drop-down is cleared, to
	/// recreate the five command items.
	/// </summary>
	private void InitializeToolStrip ()
	{
		_dropDownButton.Text             = Resources.MenuCaptionUserViews;
		_dropDownButton.AutoToolTip      = true;
		_dropDownButton.Size             = new Size (24, 22);
		_dropDownButton.ToolTipText      = Resources.MenuToolTipUserViews;
		_dropDownButton.DisplayStyle     = ToolStripItemDisplayStyle.Text;
		_dropDownButton.Click            += DropDownButton_Click;
		Items.Add (_dropDownButton);
        
		ToolStripMenuItem toolStripItemAddView = new (Resources.MenuCaptionAddUserView)
		{
			Name        = _NAME_MENU_ITEM_ADD_VIEW,
			AutoToolTip = true,
			ToolTipText = Resources.MenuToolTipAddUserView
		};
		toolStripItemAddView.Click                      += MenuItemAddView_Click;
		_dropDownButton.DropDownItems.Add (toolStripItemAddView);

		ToolStripMenuItem toolStripItemSaveCurrentUserView = new (Resources.MenuCaptionSaveCurrentUserView)
		{
			Name        = _NAME_MENU_ITEM_SAVE_CURRENT_USER_VIEW,
			AutoToolTip = true,
			ToolTipText = Resources.MenuToolTipSaveCurrentUserView
		};
		toolStripItemSaveCurrentUserView.Click += MenuItemSaveCurrentUserView_Click;
		_dropDownButton.DropDownItems.Add (toolStripItemSaveCurrentUserView);

		ToolStripMenuItem toolStripItemEditViewData = new (Resources.MenuCaptionEditUserViewCommonData)
		{
			Name        = _NAME_MENU_ITEM_EDIT_VIEW_DATA,
			AutoToolTip = true,
			ToolTipText = Resources.MenuToolTipEditUserViewCommonData
		};
		toolStripItemEditViewData.Click += MenuItemEditViewData_Click;
		_dropDownButton.DropDownItems.Add (toolStripItemEditViewData);

		ToolStripMenuItem toolStripItemRemoveView = new(Resources.MenuCaptionRemoveUserView)
		{
			Name        = _NAME_MENU_ITEM_REMOVE_VIEW,
			AutoToolTip = true,
			ToolTipText = Resources.MenuToolTipRemoveUserView
		};
		toolStripItemRemoveView.Click += MenuItemRemoveView_Click;
		_dropDownButton.DropDownItems.Add (toolStripItemRemoveView);
        
		ToolStripMenuItem toolStripItemRemoveAllViews = new (Resources.MenuCaptionRemoveAllUserViews)
		{
			Name        = _NAME_MENU_ITEM_REMOVE_ALL_VIEWS,
			AutoToolTip = true,
			ToolTipText = Resources.MenuToolTipRemoveAllUserViews
		};
		toolStripItemRemoveAllViews.Click += MenuItemRemoveAllViews_Click;
		_dropDownButton.DropDownItems.Add (toolStripItemRemoveAllViews);
	}

	/// <summary>
	/// Returns silently when Form is null or the dialog is cancelled. Otherwise the Form creates
	/// the view before the item is added, checked and sorted into place.
	/// </summary>
	private void MenuItemAddView_Click (object? sender, EventArgs e)
	{
		if (Form.IsNull ()) return;
		INumberNameDescriptionObject? newView = DialogUserViewData (false);
		if (newView == null) return;
		Form!.CreateUserView (newView);
		AddOnTop (newView);
		GetToolStripMenuItem (newView).CheckState = CheckState.Checked;
		ReorderUserViews ();
	}

	/// <summary>
	/// The item is looked up by the current view object before the Form is told of the change,
	/// while the item's Tag still holds that object.
	/// </summary>
	private void MenuItemEditViewData_Click (object? sender, EventArgs e)
	{
		if (Form.IsNull ()) return;
		INumberNameDescriptionObject? viewData = DialogUserViewData (true);
		if (viewData == null) return;
		ToolStripMenuItem currentViewIndicatorMenuItem = GetToolStripMenuItem (CurrentView!)!;
		Form!.UpdateCurrentUserViewData (viewData);
		currentViewIndicatorMenuItem.Text        = viewData.ToString ();
		currentViewIndicatorMenuItem.ToolTipText = viewData.Description;
		// The Tag is swapped to the new data object so that later reference lookups find this
		// item.
		currentViewIndicatorMenuItem.Tag         = viewData;
		// The rebuild recreates the item through AddOnTop, which also reapplies the line-feed
		// replacement to the tooltip.
		ReorderUserViews ();
	}

	/// <summary>
	/// No is the default button. Items are removed from the end of the view list until none remain,
	/// and only then is the Form told.
	/// </summary>
	private void MenuItemRemoveAllViews_Click (object? sender, EventArgs e)
	{
		if (MessageBox.Show (Resources.QuestionTextRemoveAllUserViews, Resources.QuestionCaptionRemoveAllUserViews, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes) return;
		while (GetExistingUserViews ().Any ())
			_dropDownButton.DropDownItems.Remove (GetToolStripMenuItem (GetExistingUserViews ().Last ()));
		Form!.RemoveAllUserViews ();
	}

	/// <summary>
	/// The view to select afterwards is the topmost view other than the removed one, or null when
	/// the removed view was the only one. The Form receives it as the view to select.
	/// </summary>
	private void MenuItemRemoveView_Click (object? sender, EventArgs e)
	{
		if (MessageBox.Show (string.Format (Resources.QuestionTextRemoveUserView, CurrentView), Resources.QuestionCaptionRemoveUserView, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes) return;
		ToolStripMenuItem menuItemToRemove = GetToolStripMenuItem (CurrentView!)!;
		INumberNameDescriptionObject? viewToSelectAfter = GetExistingUserViews ().FirstOrDefault (uv => uv != (INumberNameDescriptionObject) menuItemToRemove.Tag!);
		_dropDownButton.DropDownItems.Remove (menuItemToRemove);
		Form!.RemoveUserView (viewToSelectAfter);
		if (viewToSelectAfter != null) GetToolStripMenuItem (viewToSelectAfter).CheckState = CheckState.Checked;
	}

	/// <summary>
	/// Does nothing when no view is current.
	/// </summary>
	private void MenuItemSaveCurrentUserView_Click (object? sender, EventArgs e)
	{
		if (CurrentView != null) Form!.SaveCurrentUserView ();
	}

	/// <summary>
	/// Makes the clicked item's view current, then unchecks every other view item. CheckOnClick has
	/// already toggled the clicked item itself.
	/// </summary>
	private void MenuItemUserView_Click (object? sender, EventArgs e)
	{
		if (Form!.CurrentUserView == null) Form.CurrentUserView = (INumberNameDescriptionObject) ((ToolStripMenuItem) sender!).Tag!;
		Form.CurrentUserView = (INumberNameDescriptionObject) ((ToolStripMenuItem) sender!).Tag!;
		foreach (INumberNameDescriptionObject existingUserView in GetExistingUserViews ())
			if (existingUserView != CurrentView) GetToolStripMenuItem (existingUserView).CheckState = CheckState.Unchecked;
	}

	/// <summary>
	/// Example, assuming OrderByNumber sorts ascending: numbers 3, 1, 2 order to 1, 2, 3 and
	/// reverse to 3, 2, 1. Inserting each at index 0 leaves 1, 2, 3 from the top.
	/// </summary>
	private void ReorderUserViews ()
	{
		// reversing makes adding at top a simple inserting at 0
		INumberNameDescriptionObject [] ordered = GetExistingUserViews ().OrderByNumber<INumberNameDescriptionObject> ().Reverse ().ToArray ();
		// Clear also drops the command items, which is why InitializeToolStrip runs next.
		_dropDownButton.DropDownItems.Clear ();
		InitializeToolStrip ();
		foreach (INumberNameDescriptionObject userView in ordered)
			AddOnTop (userView);
	}

	/// <summary>
	/// Remove and remove-all need at least one view; save and edit need a current view.
	/// </summary>
	private void UpdateMenuItemManagementVisible ()
	{
		GetToolStripMenuItem (_NAME_MENU_ITEM_REMOVE_VIEW).Enabled             = ExistsAnyUserView ();
		GetToolStripMenuItem (_NAME_MENU_ITEM_SAVE_CURRENT_USER_VIEW).Enabled = Form?.CurrentUserView != null;
		GetToolStripMenuItem (_NAME_MENU_ITEM_EDIT_VIEW_DATA).Enabled         = Form?.CurrentUserView != null;
		GetToolStripMenuItem (_NAME_MENU_ITEM_REMOVE_ALL_VIEWS).Enabled       = ExistsAnyUserView ();
	}

	#region override

	/// <summary>
	/// Disposes the designer container before the base ToolStrip.
	/// </summary>
	protected override void Dispose (bool disposing)
	{
		if (disposing && components != null)
			components.Dispose ();
		base.Dispose (disposing);
	}

	#endregion

	/// <summary>
	/// Created in InitializeComponent, which both constructors call.
	/// </summary>
	private IContainer? components;

	#region WindowsFormsDesigner

	private void InitializeComponent ()
	{
		components = new Container ();
	}

	#endregion
}
