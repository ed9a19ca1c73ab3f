/*
 * Plugin that follows every standard form of the application from load to close and lets the user
 * dock forms into the main MDI window or undock them, one at a time or from a list window. Init
 * subscribes to the global FormCreated event, so each new form gets its stored MDI state and
 * per-form handlers. Load adds a form to _openForms and FormClosing removes it, keeping the list
 * window in step while it is open. The list window is created on demand by Call, restores its
 * saved bounds and relays its close-all and dock requests back here. Each form type's dock state
 * and the list window's bounds live in the application settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MelnoFen.Kernel.Attributes;
using LanvaVan.MelnoFen.Lib;
using LanvaVan.MelnoFen.MdiChildFormsManagement.Properties;

namespace LanvaVan.MelnoFen.MdiChildFormsManagement {

  public sealed class PluginMdiChildFormsManagement : PluginFunction, IPluginMdiChildFormsManagement {

    #region Variablen

    /// <summary>
    /// Null until the list is first shown and disposed after it closes, so each use checks both.
    /// </summary>
    FormManagement _formManagement;
    /// <summary>
    /// Forms between Load and FormClosing; locked while copied or changed.
    /// </summary>
    readonly List<FormStandard> _openForms = new();

    #endregion

    #region Konstruktoren und Destruktoren
    
    public PluginMdiChildFormsManagement() {
      this.Caption = Resources.Caption;
      this.ShortcutKeys = Keys.F12;
      // Ggf. Einstellungen von alten Versionen übernehmen
      if (Settings.Default.UpgradeRequired) {
        Settings.Default.Upgrade();
        Settings.Default.UpgradeRequired = false;
      }
      // Persistierung des MDI-Status instanziieren
      if (Settings.Default.MdiChildStateStorage is null) {
        Settings.Default.MdiChildStateStorage = new MdiChildStateStorage();
      }
    }

    #endregion
    
    #region Import/Export

    [Requirement]
    public IPluginMenu PluginMenu { get; set; }

    [Requirement]
    public IPluginSettingBounds PluginSettingBounds { get; set; }

    #endregion

    #region Steuerungsmethoden des Plugins (IPlugin)

    public override void Call(ArrayList context) {
      this.ShowWindowsList();
    }

    public void CloseAll<TForm>() where TForm : FormStandard {
      lock (this._openForms) {
        // A snapshot is needed because each Close runs FormStandard_FormClosing, which removes the
        // form from _openForms during this loop.
        var forms = new FormStandard[this._openForms.Count];
        _openForms.CopyTo(forms);
        foreach (TForm form in forms.OfType<TForm>()) {
          form.Close();
        }
      }
    }

    public IEnumerable<TForm> GetAll<TForm>() where TForm : FormStandard {
      lock (this._openForms) {
        var forms = new FormStandard[this._openForms.Count];
        _openForms.CopyTo(forms);
        // The filter runs lazily, but on a detached array, so later changes to _openForms do not
        // affect the result.
        return forms.OfType<TForm>();
      }
    }

    public override void Init() {
      // Menü initialisieren
      this.PluginMenu.Register("/zz_windows/100_close_all", this);
      // Einstellungen verwalten
      this.UpgradeSettingsIfRequested(Settings.Default);
      // Verdrahten der Anwendung mit dem Plugin
      FormStandard.FormCreated += this.Form_FormCreated;
      Form mainForm = this.PluginMenu.MdiParent;
      // Without a main window no activation tracking is attached; forms still get their handlers.
      if (mainForm is not null) {
        mainForm.Activated += this.MainForm_Activated;
      }
    }

    #endregion

    #region Verwaltungsroutinen

    void Form_FormCreated(object sender, EventArgs e) {
      var form = (FormStandard) sender;
      // The stored dock state is applied at creation, before Load adds the form to the list.
      this.SetShowAsMdiChildState(form);
      form.Load += this.FormStandard_Load;
      form.KeyDown += this.FormStandard_KeyDown;
      form.TextChanged += this.FormStandard_TextChanged;
      form.FormClosing += this.FormStandard_FormClosing;
      form.Activated += this.FormStandard_Activated;
    }

    #endregion

    #region Ereignisbehandlungsroutinen

    void FormManagement_DemandCloseAll(object sender, EventArgs e) {
      lock (this._openForms) {
        // Copied for the same reason as in CloseAll: each Close removes the form from the list
        // being walked.
        var forms = this._openForms.Select(f => f).ToArray();
        foreach (FormStandard form in forms) {
          form.Close();
        }
      }
      // Menüeinträge ausgrauen
      this.PluginMenu.SetEnabled("/zz_windows/100_close_all", false);
      this.PluginMenu.SetEnabled("/zz_windows/200_close_all", false);
    }

    void FormManagement_DemandSetupMdiParent(object sender, EventArgs e) {
      var form = sender as FormStandard;
      if (form.IsNotNull()) {
        this.SetMdiParent(form);
      }
    }

    void FormManagement_FormClosing(object sender, FormClosingEventArgs e) {
      var form = (FormManagement) sender;
      // Bounds are saved while the window still exists.
      this.SaveBoundsFormManagement(form);
      form.DemandSetupMdiParent -= this.FormManagement_DemandSetupMdiParent;
      form.DemandCloseAll -= this.FormManagement_DemandCloseAll;
      // Menüeintrag ggf. wieder aktivieren
      if (this._openForms.Count > 0) {
        this.PluginMenu.SetEnabled("/zz_windows/100_close_all", true);
      }
    }

    void FormStandard_Activated(object sender, EventArgs e) {
      this.PluginMenu.ActiveFormStandard = sender as FormStandard;
    }

    void FormStandard_FormClosing(object sender, FormClosingEventArgs e) {
      var form = (FormStandard) sender;
      lock (this._openForms) {
        this._openForms.Remove(form);
      }
      if (this._formManagement is not null && !this._formManagement.IsDisposed) {
        this._formManagement.Remove(form);
        // Wenn es kein Formular, für das man die MDI setzen kann, mehr gibt, Fenstermanager schließen
        if (this._openForms.Count == 0) {
          this._formManagement.Close();
        }
      }
      // Ereignisbehandlungsroutinen abkoppeln
      form.TextChanged -= this.FormStandard_TextChanged;
      form.KeyDown -= this.FormStandard_KeyDown;
      form.Load -= this.FormStandard_Load;
      form.Activated -= this.FormStandard_Activated;
    }

    void FormStandard_KeyDown(object sender, KeyEventArgs e) {
      // Ctrl+Shift+W toggles docking for the form with focus and marks the key as handled.
      if (e.KeyCode == Keys.W && e.Control && e.Shift) {
        this.SetMdiParent((FormStandard) sender);
        e.Handled = true;
      }
    }

    void FormStandard_Load(object sender, EventArgs e) {
      var form = (FormStandard) sender;
      lock (this._openForms) {
        this._openForms.Add(form);
      }
      if (this._formManagement is not null && !this._formManagement.IsDisposed) {
        // Fenster ist bereits offen
        this._formManagement.Add(form);
      } else if (this._formManagement is null || this._formManagement.IsDisposed) {
        // With no list window open, the close-all entry is enabled since this form can now be
        // closed.
        this.PluginMenu.SetEnabled("/zz_windows/100_close_all", true);
      }
    }

    void FormStandard_TextChanged(object sender, EventArgs e) {
      // Anzeige des Formulars sofort aktualisieren
      if (this._formManagement is not null && !this._formManagement.IsDisposed) {
        this._formManagement.UpdateView((FormStandard) sender);
      }
    }

    void LoadBoundsSettingsFromManagement() {
      if (Settings.Default.FormWidth > 0 && Settings.Default.FormHeight > 0) {
        int left = Settings.Default.FormLeft;
        Rectangle mdiClientRectangle = this.PluginMenu.MdiParent.ClientRectangle;
        // Ggf. Einstellungen auf Anwendungsumgebung anpassen
        if (left > mdiClientRectangle.Width) {
          left = mdiClientRectangle.Width - Settings.Default.FormWidth;
        }
        // Position und Abmessungen setzen
        this._formManagement.Location = new Point(left, Settings.Default.FormTop);
        this._formManagement.Height = Settings.Default.FormHeight;
        this._formManagement.Width = Settings.Default.FormWidth;
      } else {
        // Nothing saved yet, width or height zero, so Windows chooses the place.
        this._formManagement.StartPosition = FormStartPosition.WindowsDefaultLocation;
      }
    }

    void MainForm_Activated(object sender, EventArgs e) {
      // When the main window regains focus its active MDI child becomes the active form, or null
      // if there is none or it is not a standard form.
      this.PluginMenu.ActiveFormStandard = this.PluginMenu.MdiParent?.ActiveMdiChild as FormStandard;
    }

    #endregion

    #region Verwaltungs- / Hilfsmethoden
    
    /// <summary>
    /// Under Mono the MDI window manager of a docked form stays subscribed to the form's events
    /// after MdiParent = null and throws at the form's next move. Its handlers are removed before
    /// the form is undocked. Under .NET a form has no such manager and nothing is removed.
    /// </summary>
    static void DetachMonoMdiWindowManager(Form form) {
      const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
      object manager = typeof(Form).GetField("window_manager", flags)?.GetValue(form);
      if (manager is null) {
        return;
      }
      var events = (EventHandlerList) typeof(Component).GetProperty("Events", flags).GetValue(form);
      // Walks the private linked list of the form's event entries; each entry holds a key and a
      // combined delegate whose subscribers are checked one by one.
      for (object entry = typeof(EventHandlerList).GetField("_head", flags).GetValue(events); entry is not null;
           entry = entry.GetType().GetField("_next", flags).GetValue(entry)) {
        object key = entry.GetType().GetField("_key", flags).GetValue(entry);
        var handler = (Delegate) entry.GetType().GetField("_handler", flags).GetValue(entry);
        foreach (Delegate subscriber in handler?.GetInvocationList() ?? new Delegate[0]) {
          // Only subscribers belonging to the window manager are removed; other handlers under the
          // same key stay.
          if (subscriber.Target == manager) {
            events.RemoveHandler(key, subscriber);
          }
        }
      }
    }

    void SaveBoundsFormManagement(FormManagement form) {
      // Only a live window in normal state is saved, so minimized or maximized sizes never become
      // the next start bounds.
      if (form.Created && !form.IsDisposed && form.WindowState == FormWindowState.Normal) {
        Settings.Default.FormLeft = form.Left;
        Settings.Default.FormTop = form.Top;
        Settings.Default.FormHeight = form.Height;
        Settings.Default.FormWidth = form.Width;
        Settings.Default.Save();
      }
    }

    static void SaveSettingMdiChildState(FormStandard form) {
      // Keyed by full type name, so all instances of one form type share one dock state.
      string name = form.GetType().FullName;
      Settings.Default.MdiChildStateStorage[name] = form.ShowAsMdiChild;
      Settings.Default.Save();
    }

    void SetBoundsOnMdiParent(FormStandard form) {
      Rectangle mdiClientRectangle = this.PluginMenu.MdiParent.ClientRectangle;
      form.Left = mdiClientRectangle.Left;
      form.Top = mdiClientRectangle.Top;
      // Two thirds of the client area in integer steps. Example: width 1000 gives 1000/3 = 333,
      // times 2 = 666.
      form.Width = mdiClientRectangle.Width / 3 * 2;
      form.Height = mdiClientRectangle.Height / 3 * 2;
    }

    void SetMdiParent(FormStandard form) {
      if (form.MdiParent is not null) {
        // Von MDI-Parent abkoppeln
        DetachMonoMdiWindowManager(form);
        form.MdiParent = null;
        form.ShowAsMdiChild = false;
      } else {
        // An MDI-Parent anhängen
        this.SetBoundsOnMdiParent(form);
        form.MdiParent = this.PluginMenu.MdiParent;
        form.ShowAsMdiChild = true;
      }
      // MDI-Einstellungen persistieren
      SaveSettingMdiChildState(form);
    }

    void SetShowAsMdiChildState(FormStandard form) {
      string name = form.GetType().FullName;
      bool storageKnowsFormName = Settings.Default.MdiChildStateStorage.KnowsForm(name);
      bool parallelMultiScreenWorking = Screen.AllScreens.AreMultiple();
      // The stored state applies only when AreMultiple holds for the screens and the type is
      // known; otherwise the form is docked.
      if (parallelMultiScreenWorking && storageKnowsFormName) {
        form.ShowAsMdiChild = Settings.Default.MdiChildStateStorage[name];
      } else {
        form.ShowAsMdiChild = true;
        if (!parallelMultiScreenWorking && storageKnowsFormName) {
          // With AreMultiple false and a stored undocked state, the stored value is overwritten
          // with the docked state just set and the bounds are reset to the client area.
          if(!Settings.Default.MdiChildStateStorage[name]) {
            // Persistiertes MDI entfernen und Position initialisieren
            SaveSettingMdiChildState(form);
            SetBoundsOnMdiParent(form);
          }
        }
      }
    }

    void ShowWindowsList() {
      // Formularfenster anzeigen, wenn es nicht offen ist...
      if (this._formManagement is null || this._formManagement.IsDisposed) {
        // A closed list window has been disposed, so a new one is built and filled with every open
        // form; an open one is only shown again.
        this._formManagement = new FormManagement();
        // Bounds are set before Show so they take effect on the first display.
        this.LoadBoundsSettingsFromManagement();
        // Ereignisbehandlungsroutinen verdrahten
        this._formManagement.DemandSetupMdiParent += this.FormManagement_DemandSetupMdiParent;
        this._formManagement.DemandCloseAll += this.FormManagement_DemandCloseAll;
        this._formManagement.FormClosing += this.FormManagement_FormClosing;
        // Offene Fenster anzeigen
        foreach (FormStandard form in this._openForms) {
          this._formManagement.Add(form);
        }
      }
      // Menüeintrag ausgrauen
      this.PluginMenu.SetEnabled("/zz_windows/100_close_all", false);      
      // Fenster anzeigen
      this._formManagement.Show();
    }

    #endregion
  }
}
