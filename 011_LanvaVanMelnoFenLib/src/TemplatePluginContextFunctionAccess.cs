using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using MelnoFen.Kernel.Attributes;
using MelnoFen.Kernel.Classes;
using MelnoFen.Kernel.Interfaces;
using LanvaVan.MelnoFen.Lib.Properties;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary> Stellt Templatefunktionalität für Kontextfunktionen mit Zugriffsrechten bereit. </summary>
    public abstract class TemplatePluginContextFunctionAccess<T> : TemplatePluginContextFunction<T>
    {
        #region Felder

        /// <summary>
        /// Extra paths that each grant access on their own, in addition to AccessPath.
        /// </summary>
        private readonly List<string> _implicitAccessPaths = new List<string>();

        #endregion

        #region Konstruktion

        protected TemplatePluginContextFunctionAccess()
        {
            VisibleWhenUnauthorized = true;
        }

        #endregion

        #region Eigenschaften

        /// <summary> Bezeichnung für den auth-Pfad. </summary>
        public string AccessCaption { get; protected set; }

        /// <summary> Beschriftung die im auth-Dialog verwendet wird. </summary>
        public string AccessDescription { get; protected set; }

        /// <summary> Pfad im Berechtigungsbaum (auth). </summary>
        public string AccessPath { get; protected set; }

        #endregion

        #region benötigte Plugins

        /// <summary> Auth-Plugin, um Datenbankbenutzer zu erhalten. </summary>
        [Requirement]
        public IPluginAuth PluginAuth { get; set; }

        /// <summary> Gibt an, ob die Schaltfläche sichtbar ist, wenn der aktuelle Datenbankbenutzer nicht die entsprechende Berechtigung oder persönliche Berechtigung besitzt. </summary>
        [DefaultValue(true)]
        protected bool VisibleWhenUnauthorized { get; set; }

        #endregion

        #region Init, Start, Stop

        /// <summary> Initialisiert ein Plugin. (Kernel ruft die Methode auf) </summary>
        public sealed override void Init()
        {
            #region Set here default properties, provide events, register PlugInKernel events

            // Access is defined before Prepare, so derived preparation already sees the computed
            // Enabled and Visible state.
            DefineAccess();

            #endregion

            Prepare();
        }

        /// <summary> Startet ein Plugin. (Kernel ruft die Methode auf) </summary>
        public sealed override void Start() {}

        /// <summary> Stoppt ein Plugin. (Kernel ruft die Methode auf) </summary>
        public sealed override void Stop()
        {
            Unprepare();
        }

        #endregion

        #region Methoden

        /// <summary>
        ///     Fügt einen impliziten Zugriffspfad hinzu. Wenn mindestens ein impliziter Zugriffspfad
        ///     vorhanden ist, wird eine Berechtigung bereits erteilt wenn der AccessPath nicht vorhanden
        ///     ist aber mindestens ein impliziter Pfad vorhanden ist.
        /// </summary>
        protected void AddImplizitAccessPath(string path)
        {
            Condition.ArgumentIsNotNull(path, nameof(path));
            // Adding the same path twice fails the argument check.
            Condition.ArgumentIs(path, p => !_implicitAccessPaths.Contains(path), nameof(path));

            _implicitAccessPaths.Add(path);
        }

        /// <summary>  Definiert die Berechtigungsabfrage. </summary>
        protected virtual void DefineAccess()
        {
            // Without an AccessPath nothing is registered, and HasAccess then always grants
            // access.
            if (AccessPath != null)
            {
                PluginAuth.Define(AccessPath, AccessCaption, AccessDescription, IPluginAuth_AccessChanged);
                Update();
            }
        }

        /// <summary> Gibt an ob der aktuelle Datenbankbenutzer ein Access hat für den gewünschten AccesPath </summary>
        protected virtual bool HasAccess()
        {
            // Access is granted when no AccessPath is set, when the AccessPath is granted, or when
            // any implicit path is granted.
            return AccessPath == null || PluginAuth.Access(AccessPath) || _implicitAccessPaths.Any(path => PluginAuth.Access(path));
        }

        /// <summary> Vorbereiten </summary>
        protected virtual void Prepare() {}

        /// <summary> Aufräumen </summary>
        protected virtual void Unprepare() {}

        /// <summary> Aktualisiert Sichtbarkeit </summary>
        protected override void Update()
        {
            var canExecute = CanExecute();

            Enabled = canExecute && HasAccess();
            // A function that could run but is not authorized stays visible by default and only
            // becomes disabled.
            Visible = Enabled || VisibleWhenDisabled || canExecute && VisibleWhenUnauthorized;
            OnChanged();
        }

        /// <summary> Aktualisiert nach einer Änderung der Berechtigungen. </summary>
        private void IPluginAuth_AccessChanged(object sender, EventArgs e)
        {
            Update();
        }

        #endregion
    }
}
