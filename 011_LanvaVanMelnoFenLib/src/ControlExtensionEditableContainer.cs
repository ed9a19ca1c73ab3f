using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;


namespace LanvaVan.MelnoFen.Lib
{
  /// <summary>
  /// Editable container control for <see cref="IExtensionEditable"/> items.
  /// Their modification state is monitored and visualised with an option to save or cancel all changes.
  /// </summary>
  /// <seealso cref="ControlExtensionContainer"/>
  public partial class ControlExtensionEditableContainer : UserControl
  {
    /// <summary>
    /// Occurs when the modification state of an <see cref="IExtensionEditable"/> has changed
    /// after any <see cref="IExtensionEditable.Changed"/> or after <see cref="Save()"/>, <see cref="Cancel()"/>.
    /// </summary>
    /// <remarks>
    /// <para> State of the <see cref="IExtensionEditable"/> itself, the selected one as well
    /// as all store extensions can be checked for during this event.</para>
    /// <para> State changes of an extension as well as saves or cancel changes also occur
    /// when an unselected extension is in <see cref="IExtensionEditable.Changed"/>, <see cref="IExtensionEditable.Save"/> or <see cref="IExtensionEditable.Cancel"/>  state.</para>
    /// </remarks>
    [Browsable(false)]
    public event EventHandler Changed;

    /// <summary>
    /// Occurs when an <see cref="IExtension"/> added afterwards is initialised or modified.
    /// </summary>
    public event EventHandler<TypedEventArgs<IExtension>> ExtensionSetup
    {
      // The event is forwarded to the inner container, so handlers are stored there and the sender
      // is the inner container, not this control.
      add { _controlExtensionContainer.ExtensionSetup += value; }
      remove { _controlExtensionContainer.ExtensionSetup -= value; }
    }

    /// <summary>
    /// Occurs when the selected <see cref="IExtensionEditable"/> has changed.
    /// </summary>
    public event EventHandler SelectedChanged;

    /// <summary>
    /// Occurs when visibility or selection has changed.
    /// </summary>
    public event EventHandler<TypedEventArgs<IExtensionEditable>> StateChanged;

    public ControlExtensionEditableContainer()
    {
      InitializeComponent();
      _controlExtensionContainer.StateChanged += _controlExtensionContainer_StateChanged;
    }

    /// <summary>
    /// Gets or sets a value whether a modified selected <see cref="IExtensionEditable"/> 
    /// is allowed to be changed.
    /// </summary>
    /// <remarks>
    /// <para> Default is <b>false</b>: if the selected container extension can be changed, 
    /// but has modifed values, the the user is asked interactively whether to save, to discard changes or to cancel.
    /// Otherwise if not savable, the user is asked for discarding (<see cref="IExtensionEditable.Cancel"/>) the values
    /// or to cancle.</para>
    /// <para> <b>true</b>: a modified selected container extension it automatically saved or cancelled 
    /// according to its savable state.</para>
    /// </remarks>

    [DefaultValue(false)]
    [Category("Behavior")]
    public bool AllowChangeModifiedExtension { get; set; }

    /// <summary>
    /// Gets all <see cref="IExtensionEditable"/>, regardless of visibility or selected state.
    /// </summary>
    public IEnumerable<IExtensionEditable> Extensions => _controlExtensionContainer.Extensions.Cast<IExtensionEditable>();

    /// <summary>
    /// Gets a value whether any visible active extension is modified.
    /// </summary>
    /// <see cref="Cancel"/>
    public bool Modified => GetExtensions(true, true).Any(extension => extension.Modified);

    /// <summary>
    /// Gets a value whether any active extension is modified and unsavable
    /// </summary>
    public bool ModifiedUnsavable => GetExtensions(true, true).Any(extension => extension.Modified && !extension.Savable);

    /// <summary>
    /// Gets a value whether any visible active extension is modified and savable and no unsavable modified extension exists.
    /// </summary>
    public bool Savable
    {
      get
      {
        // Listed once so the two checks below do not enumerate the container twice.
        var savables = GetExtensions(true, true).ToList();
        // Both parts are needed: at least one modified savable extension, and no modified
        // extension that cannot be saved. An empty list gives false because Any fails.
        return savables.Any(ext => ext.Modified && ext.Savable) && savables.All(ext => !ext.Modified || ext.Savable);
      }
    }

    /// <summary>
    /// Gets a value whether saving is in progress.
    /// </summary>
    /// <seealso cref="Save"/>
    public bool Saving
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets or sets the selected extension.
    /// </summary>
    [Browsable(false)]
    [DefaultValue(null)]
    public IExtensionEditable Selected
    {
      get { return (IExtensionEditable)_controlExtensionContainer.Selected; }
      set { _controlExtensionContainer.Selected = value; }
    }

    private void OnChanged()
    {
      Changed?.Invoke(this, EventArgs.Empty);
    }

    private void OnSelectedChanged()
    {
      SelectedChanged?.Invoke(this, EventArgs.Empty);
    }

    private void OnStateChanged(IExtensionEditable extension)
    {
      StateChanged?.Invoke(this, new TypedEventArgs<IExtensionEditable>(extension));
    }

    private void _controlExtensionContainer_StateChanged(object sender, TypedEventArgs<IExtension> e)
    {
      // The cast throws if an extension that is not IExtensionEditable was added to the inner
      // container.
      IExtensionEditable extension = (IExtensionEditable)e.Argument;
      // Necessary to prevent problems when IExtensionEditable invokes Changed 
      // during add when not setting visibility to true.
      bool visible = IsVisible(extension);
      // Subscribes on visible and unsubscribes on hidden, so Changed reaches this control only
      // from visible extensions and the tab image is never updated for a hidden one.
      SetEvents(extension, visible);
      OnStateChanged((IExtensionEditable)e.Argument);
    }

    private void ControlExtensionContainer_BeforeSelectedChanged(object sender, CancelEventArgs e)
    {
      // With AllowChangeModifiedExtension set, this handler does nothing and the switch goes ahead
      // without saving or resetting the modified extension.
      if (!AllowChangeModifiedExtension && Selected != null && Selected.Modified)
      {
        if (Selected.Savable)
        {
          // Yes saves and any other answer except Cancel discards. Save and Cancel act on all
          // visible active extensions, not only the selected one.
          switch (Util.SaveCancelQuestion())
          {
            case DialogResult.Cancel:
              // Setting Cancel keeps the current selection and leaves its modifications in place.
              e.Cancel = true;
              break;

            case DialogResult.Yes: // Save
              // Save throws InvalidOperationException if another visible active extension is
              // modified and unsavable, even though the selected one is savable.
              Save();
              break;

            default:
              Cancel();
              break;
          }
        }
        else // Unsavable
        {
          if (Util.DiscardQuestion())
          {
            Cancel();
          }
          else
          {
            e.Cancel = true;
          }
        }
      }
    }

    private void ControlExtensionContainer_SelectedChanged(object sender, EventArgs e)
    {
      OnSelectedChanged();
    }

    private void Extension_Changed(object sender, EventArgs e)
    {
      IExtensionEditable extension = (IExtensionEditable)sender;
      UpdateTabImage(extension);
      OnChanged();
    }

    /// <summary>
    /// Adds the specified extensions to the current editable container.
    /// </summary>
    /// <param name="extensions"></param>
    public void Add(List<IExtensionEditable> extensions)
    {
      // Throws on a null list. A null item fails the argument check, and the items added before it
      // stay in the container.
      extensions.ForEach(Add);
    }

    /// <summary>
    /// Adds the specified extension to the current editable container.
    /// </summary>
    /// <param name="extension"></param>
    public void Add(IExtensionEditable extension)
    {
      // Checked here as well so the failure names this overload's parameter before the visible
      // overload is reached.
      Condition.ArgumentIsNotNull(extension, nameof(extension));
      Add(extension, true);
    }
    /// <summary>
    /// Adds the specified extension to the current container, optionally keeping it invisible.
    /// </summary>
    /// <param name="extension"></param>
    /// <param name="visible"> If false then extension is added inactive,
    /// meaning that its <see cref="IExtension.Initialize"/> or <see cref="IExtension.Setup"/> will not be called  immediately.
    /// </param>
    public void Add(IExtensionEditable extension, bool visible)
    {
      Condition.ArgumentIsNotNull(extension, nameof(extension));
      _controlExtensionContainer.Add(extension, visible);
      // An extension added hidden gets no Changed subscription and no tab image here; both are set
      // once its state turns visible through the StateChanged handler.
      if (visible)
      {
        UpdateTabImage(extension);
        SetEvents(extension, true);
      }
    }

    /// <summary>
    /// Cancels the modified changes of all extensions and restores original state.
    /// </summary>
    public void Cancel()
    {
      // Only modified extensions are reset, and Changed is not raised here, unlike in Save.
      foreach (IExtensionEditable extension in GetExtensions(true, true).Where(ext => ext.Modified))
      {
        extension.Reset();
        UpdateTabImage(extension);
      }
    }

    /// <summary>
    /// Gets all <see cref="IExtensionEditable"/> depending on wether they are visible or not and selected or not.
    /// </summary>
    /// <param name="visible"></param>
    /// <param name="active"></param>
    /// <returns></returns>
    public IEnumerable<IExtensionEditable> GetExtensions(bool visible, bool active)
    {
      return _controlExtensionContainer.GetExtensions(visible, active).Cast<IExtensionEditable>();
    }

    /// <summary>
    /// Checks whether the extension is visible.
    /// </summary>
    /// <param name="extension"></param>
    /// <returns></returns>
    public bool IsVisible(IExtensionEditable extension)
    {
      return _controlExtensionContainer.IsVisible(extension);
    }

    /// <summary>
    /// Saves all modified extensions including the selected one.
    /// </summary>
    /// <exception cref="InvalidOperationException"> <see cref="Savable"/> is false.</exception>
    /// <returns>True if all try saves have been successfull; otherwise false.</returns>
    /// <seealso cref="IExtensionEditable.Save"/>
    /// <seealso cref="IExtensionEditable.TrySave"/>
    /// <seealso cref="Saving"/>
    /// <seealso cref="Modified"/>
    public bool Save()
    {
      // The same check a caller can make through Savable; it guards against saving while any
      // modified extension is unsavable or nothing is modified.
      if (!Savable)
      {
        throw new InvalidOperationException("! Savable");
      }
      // Saving stays true while each TrySave runs, so handlers raised during the save can tell it
      // apart from a user edit. If a TrySave throws, the flag is never set back to false.
      Saving = true;
      bool result = true;
      foreach (IExtensionEditable extension in GetExtensions(true, true).Where(ext => ext.Modified))
      {
        // The non-short-circuit &= makes every modified extension try to save even after an
        // earlier one has failed.
        result &= extension.TrySave();
      }
      Saving = false;
      // Every visible active extension is reset afterwards, not only the modified ones, so a
      // failed TrySave also leaves its extension reset and its tab clean; the failure shows only
      // in the returned value.
      foreach (IExtensionEditable extension in GetExtensions(true, true))
      {
        extension.Reset();
        UpdateTabImage(extension);
      }
      OnChanged();
      return result;
    }

    /// <summary>
    /// Selects the first found extension which matches the specified parameters.
    /// </summary>
    /// <param name="obj"> The object to search for. It is either an extension (implementing <see cref="IExtensionEditable"/>)
    /// or a context in which most first found active extension is selected.</param>
    /// <seealso cref="Selected"/>
    public void Select(object obj)
    {
      _controlExtensionContainer.Select(obj);
    }

    /// <summary>
    /// Sets the extensions to be visible and hides all others.
    /// </summary>
    /// <param name="extensions"></param>
    /// <seealso cref="SetVisible(IExtensionEditable, bool)"/>
    public void SetVisible(IEnumerable<IExtensionEditable> extensions)
    {
      _controlExtensionContainer.SetVisible(extensions);
    }

    /// <summary>
    /// Sets an extension to be visible and optionally hiding all other extensions. At least one extenion remains active.
    /// </summary>
    /// <param name="extension"></param>
    /// <param name="visible"></param>
    /// <seealso cref="SetVisible(IEnumerable{IExtensionEditable})"/>
    public void SetVisible(IExtensionEditable extension, bool visible)
    {
      _controlExtensionContainer.SetVisible(extension, visible);
    }

    /// <summary>
    /// Update the images of all extensions in the tab control.
    /// </summary>
    /// <seealso cref="IExtensionEditable.Savable"/>
    /// <seealso cref="IExtensionEditable.Modified"/>
    public void UpdateTabImages()
    {
      // OfType silently skips any item that is not IExtensionEditable, whereas Extensions and
      // Dispose cast and would throw.
      foreach (IExtensionEditable extension in _controlExtensionContainer.Extensions.OfType<IExtensionEditable>())
      {
        UpdateTabImage(extension);
      }
    }

    internal TabPage GetTabPage(IExtension extension)
    {
      return _controlExtensionContainer.GetTabPage(extension);
    }

    private void UpdateTabImage(IExtensionEditable extension)
    {
      TabPage tabPage = GetTabPage(extension);
      // Image index -1 clears the icon, 1 marks a modified but unsavable tab and 0 a modified
      // savable one; for example Modified true with Savable false gives 1.
      int imageIndex = !extension.Modified ? -1 : !extension.Savable ? 1 : 0;
      // Only a real change is written, so repeated Changed notifications do not touch the tab page
      // again.
      if (imageIndex != tabPage.ImageIndex)
      {
        tabPage.ImageIndex = imageIndex;
        if (imageIndex == -1)
        {
          // Reassigning the same text is kept so the tab can take back the width its icon used;
          // without it the caption may keep the gap once the image is removed.
          tabPage.Text = tabPage.Text;
        }
      }
    }

    private void SetEvents(IExtensionEditable extension, bool enabled)
    {
      if (enabled)
      {
        extension.Changed += Extension_Changed;
      }
      else
      {
        extension.Changed -= Extension_Changed;
      }
    }

    protected override void Dispose(bool disposing)
    {
      // Guarded because Dispose may run when InitializeComponent did not finish; unsubscribing
      // happens even when disposing is false.
      if (_controlExtensionContainer != null)
      {
        // Unsubscribing every extension is harmless for hidden ones, since removing a handler that
        // was never added has no effect.
        foreach (IExtensionEditable extension in _controlExtensionContainer.Extensions)
        {
          SetEvents(extension, false);
        }
      }
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
