using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MelnoFen.Kernel.Attributes;
using MelnoFen.Kernel.Classes;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary> Ein Template für Plugins, die auf einem Label oder einer Statusleiste angezeigt werden. (eigentlich __abstract class__) </summary>
    public abstract class TemplatePluginControl<TControl> : Plugin, IPluginControl<IExtension>, IExtension
        where TControl : Control, new()
    {
        #region Felder

        private string _caption;
        private TControl _control;
        private int _progress;

        private string _status;

        #endregion

        #region Events

        /// <summary> Wird ausgelöst, wenn die Eigenschaft Caption einen anderen Wert zugewiesen bekommt. </summary>
        public event EventHandler CaptionChanged;

        /// <summary> Erzeugt, wenn der Lebenszyklus des Plugins durch den Kernel beendet wird. </summary>
        /// <remarks> Diese Methode eignet sich zur Freigabe von Ressourcen, Ereignisbehandlungsmethoden, Referenzzählerfreigaben und ähnlichem. </remarks>
        public event EventHandler Discarded;

        /// <summary> Wird ausgelöst wenn sich der Fortschrittswert ändert. </summary>
        public event EventHandler ProgressChanged;

        /// <summary> Wird ausgelöst wenn sich der Statustext ändert. </summary>
        public event EventHandler StatusChanged;

        #endregion

        #region Felder

        private readonly List<string> _accessPaths = new List<string>();

        #endregion

        #region Eigenschaften

        /// <summary> Ob der eingeloggte Benutzer die benötigte Berechtigung für Anzeige/Bearbeitung dieses Pullypins hat. </summary>
        public virtual bool AccessGranted { get { return _accessPaths.Any(path => PluginAuth.Access(path)); } }

        /// <summary> Gibt den relativen Help-Dateipfad (ohne Kanaldatum) zurück oder legt diesen fest. Der vollständige Pfad wird dann im Helpsystem verfügbar. </summary>
        public string HelpTopic { get; set; }

        /// <summary> Referenz auf externes PluginHelpFile </summary>
        [Requirement]
        public IPluginHelpFile PluginHelpFile { get; set; }

        public TControl BaseControl
        {
            get
            {
                // Created on first access. Prepare and UpdateAccess run only once per control
                // instance.
                if (_control == null)
                {
                    _control = new TControl();
                    (this as TemplatePluginControl<TControl>).Prepare();
                    UpdateAccess();

                    var provider = new HelpProvider();
                    provider.SetShowHelp(_control, true);
                    provider.SetHelpNavigator(_control, HelpNavigator.Topic);
                    // The help namespace is the help file path joined directly with HelpTopic,
                    // with no separator added.
                    provider.HelpNamespace = PluginHelpFile.PathHelpFile + HelpTopic;

                    // Disposing the control from outside runs Discard.
                    _control.Disposed += Control_Disposed;
                }

                return _control;
            }
        }

        /// <summary> Wird auf true gesetzt, wenn die Berechtigung nicht nur für dieses Control (z. B. objektabhängig) überprüft werden soll. Ist bei false gleichbedeutend mit der X-Berechtigung, bei true gleichbedeutend mit der U-Berechtigung </summary>
        protected bool Intermediate { get; set; }

        /// <summary> Authentifizierungsplugin für Berechtigungsabfragen </summary>
        [Requirement]
        public IPluginAuth PluginAuth { get; set; }
        #endregion

        #region Methoden

        /// <summary> Bereitet das Control vor. </summary>
        protected abstract void Prepare();

        /// <summary> Hebt die Vorbereitung des Controls auf. </summary>
        protected abstract void UnPrepare();

        /// <summary> Aktualisiert die Anzeige nach einer Änderung der Berechtigungen. </summary>
        protected virtual void UpdateAccess() {}

        #endregion

        #region Gesichteter Membemethods

        /// <summary> Liefert die Caption (Bezeichnung) der Erweiterung zurück. </summary>
        /// <remarks> Als Caption wird der Text im TabPage verwendet </remarks>
        public string Caption
        {
            get { return _caption; }
            protected set
            {
                if (value != _caption)
                {
                    _caption = value;
                    OnCaptionChanged();
                }
            }
        }

        /// <summary> Primärsteuerelement </summary>
        public Control Control => BaseControl;

        /// <summary> Text, der bei Mouse-over erscheint (tooltip) </summary>
        public string Description { get; protected set; }

        /// <summary> Gruppe in welcher das Plugin angezeigt wird. Ist die Warning-Gruppe, wird es als kleiner/grünlicher Statusbaralarm angezeigt. Soll Alarm als ganzes Label angezeigt werden muss sich das Control bzw der Pin selber um seine Anzeigebereitschaft kümmmern/ihre Erscheinungsform anpassen </summary>
        public string Group { get; protected set; }

        /// <summary> Icon, das in der Toolbar erscheint </summary>
        public Image Image { get; protected set; }

        /// <summary> Gibt den Fortschritt zurück oder legt diesen fest. Wird auf 100 gesetzt, wird der Progressbar ausgeblendet. </summary>
        public int Progress
        {
            get { return _progress; }
            protected set
            {
                // Values outside 0 to 100 throw. An unchanged value raises no event.
                if (value < 0 || value > 100)
                {
                    throw new ArgumentException(@"Der Wert muss zwischen 0 und 100 liegen", nameof(value));
                }

                if (_progress != value)
                {
                    _progress = value;
                    OnProgressChanged();
                }
            }
        }

        /// <summary> Innerhalb der Gruppe hat jedes Plugin einen Rang. Die Pins auf der Pull-Leiste werden nach den Rängen sortiert. Je höher der Wert, desto weiter rechts das Plugin im Statusbar </summary>
        public int Rank { get; protected set; }

        /// <summary> Gibt den Statustext zurück oder legt diesen fest. </summary>
        public string Status
        {
            get { return _status; }
            protected set
            {
                if (_status != value)
                {
                    _status = value;
                    OnStatusChanged();
                }
            }
        }

        /// <summary> Freigabe aller Ressourcen. </summary>
        /// <remarks> Diese Methode wird insbesondere dann aufgerufen, wenn das zugrunde liegende Control zerstört wird. </remarks>
        public virtual void Discard()
        {
            // Handlers are unregistered before the control goes away, so later access changes do
            // not reach a discarded plugin.
            foreach (var path in _accessPaths)
            {
                PluginAuth.UnRegister(path, AccessPath_Changed);
            }
            _accessPaths.Clear();

            if (_control != null)
            {
                // Unhooked first, so the Dispose below does not start Discard a second time.
                _control.Disposed -= Control_Disposed;
                (this as TemplatePluginControl<TControl>).UnPrepare();

                if (!_control.IsDisposed)
                {
                    _control.Dispose();
                }
                _control = null;
            }

            (this as TemplatePluginControl<TControl>).Stop();
            OnDiscarded();
        }
        #endregion

        #region IExtension-relevante sowie Pull-relevante Memberfunctions

        public virtual bool Contains(object obj)
        {
            return false;
        }

        /// <summary> Erstellt eine Kopie des Plugins. (sollte ein typsicherer, vollständiger Clone sein) </summary>
        /// <remarks> Im Allgemeinen wird dabei ein neuer Typ des aktuellen Plugins erstellt, bei dem alle Werte auf null zurückgesetzt sind.  </remarks>
        protected virtual TemplatePluginControl<TControl> Clone()
        {
            return this.Clone<TemplatePluginControl<TControl>>();
        }

        /// <summary> Erstellt die von diesem Plugin gebudnelten Erweiterungen. </summary>
        /// <remarks> Standardmäßig wird nur einmalig ein Clone des aktuellen Plugins zurückgegeben. </remarks>
        protected virtual IEnumerable<TemplatePluginControl<TControl>> CreateExtensions()
        {
            return new[] { Clone() };
        }

        /// <summary> Definiert die zu benötigten Berechtigungspfade. </summary>
        protected virtual void DefineAccess() {}

        /// <summary> Initialisiert ein Plugin. (Kernel ruft die Methode auf) </summary>
        public override void Init()
        {
            #region Properties

            DefineAccess();

            #endregion
        }

        /// <summary> Erzeugt das CaptionChanged-Ereignis </summary>
        private void OnCaptionChanged()
        {
            CaptionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary> Erzeugt das Discarded-Ereignis </summary>
        private void OnDiscarded()
        {
            Discarded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary> Erzeugt die ProgressChanged-Ereignissausschüttung. </summary>
        private void OnProgressChanged()
        {
            ProgressChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary> Erzeugt die StatusChanged-Ereignissausschüttung. </summary>
        private void OnStatusChanged()
        {
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary> Überwacht die AccessPath_Changed-Ereignisbehandlung. </summary>
        private void AccessPath_Changed(object sender, EventArgs e)
        {
            if (HasControl())
            {
                UpdateAccess();
            }
        }

        /// <summary> Gibt alle Ressourcen frei, wenn das Control zerstört wird. </summary>
        private void Control_Disposed(object sender, EventArgs e)
        {
            Discard();
        }
        #endregion

        #region IExtension- / IComparable- / IPlugInKernelClient-Memberfunctions

        /// <summary> Sortieroperator, wrid nur in der GetExtensions-Methode verwendet (und zwar im Kernel). </summary>
        public int CompareTo(object obj)
        {
            // A non-extension or null argument compares like empty group, rank 0 and empty
            // caption. Order is by group, then rank, then caption.
            var ext = obj as IExtension;
            var groupComparison = (Group ?? string.Empty).CompareTo(ext?.Group ?? string.Empty);

            if (groupComparison == 0)
            {
                int comparison = ext?.Rank ?? 0;
                groupComparison = Rank.CompareTo(comparison);
            }

            if (groupComparison == 0)
            {
                var captionComparison = ext?.Caption ?? string.Empty;
                groupComparison = (Caption ?? string.Empty).CompareTo(captionComparison);
            }
            return groupComparison;
        }

        /// <summary> Setzt die Referenz auf das MicroKernel. </summary>
        /// <remarks> Sollte immer angewendet werden, wenn man aus einem anderen Plugin die GetExtensions-Methode aufrufen will. </remarks>
        /// <param name="kernel"> Referenz auf den MicroKernel. </param>
        public void Set(MicroKernel kernel)
        {
            Kernel = kernel;
        }

        /// <summary> Erstellt die von diesem Plugin gebundelten Erweiterungen. </summary>
        /// <returns> Kopie dieses Plugins. </returns>
        public IEnumerable<IExtension> GetExtensions()
        {
            // A null result from CreateExtensions yields an empty list. Every extension is
            // initialized before it is returned.
            var list = new List<TemplatePluginControl<TControl>>(CreateExtensions() ?? new TemplatePluginControl<TControl>[0]);
            list.ForEach(e => e.Init());
            return list;
        }

        /// <summary> Gibt an ob die unterliegende Steuerung des Plugins bereits erstellt wurde. </summary>
        /// <returns> True wenn die unterliegende Steuerung erstellt wurde, ansonsten False. </returns>
        public bool HasControl()
        {
            return _control != null;
        }

        /// <summary> Anfrage der Berechtigung für den im Parameter übergebenen Pfad. </summary>
        /// <param name="path"> Pfad, für den die Berechtigung angefragt werden soll. </param>
        /// <returns> True wenn der Benutzer für den angefragten Pfad berechtigt ist, ansonsten False. </returns>
        protected bool Access(string path)
        {
            Condition.ArgumentIsNotNull(path, nameof(path));
            // The path must have been registered through DefineAccess(path, ...), otherwise the
            // check fails.
            Condition.ArgumentIs(path, p => _accessPaths.Contains(p), nameof(path), "Berechtigung muss zuvor über DefineAccess definiert worden sein");

            return PluginAuth.Access(path, Intermediate);
        }

        /// <summary> Definiert die Berechtigungsabfrage. </summary>
        protected void DefineAccess(string path, string name, string description)
        {
            // Duplicates are not checked here. Defining a path twice registers it twice.
            _accessPaths.Add(path);
            PluginAuth.Define(path, name, description, AccessPath_Changed);
        }
        #endregion
    }
}
