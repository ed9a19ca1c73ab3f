using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary> Ein Template für Plugins, die auf einem Label oder einer Statusleiste angezeigt werden. (eigentlich __abstract class__) </summary>
    /// <remarks> Generischer Typ TObject, dessen Instanzen vom PLugin angezeigt
    /// oder bearbeitet werden können. </remarks>
    /// <typeparam name="TObject"> Typ, dessen Instanzen vom Plugin angezeigt oder bearbeitet werden können. </typeparam>
    /// <typeparam name="TControl"> Typ des Pullypins. Muss von Control abgeleitet sein. </typeparam>
    public abstract class TemplatePluginControlContext<TObject, TControl> : TemplatePluginControlEditable<TControl>, IPluginControl<IExtensionContext>, IExtensionContext
     where TObject : class, IUserCreatedObject
     where TControl : ControlStandard, new()
    {
        #region Events

        /// <summary> Wird ausgelöst, wenn die Kontextmenüs einen Demand auslösen. </summary>
        public event EventHandler<TypedEventArgs<object>> Demand;

        #endregion

        #region Eigenschaften

        /// <summary> Referenz auf das aktuelle, im Pullypin eingefügte, Objekt. </summary>
        protected TObject Current { get; private set; }

        /// <summary> Wird auf true gesetzt falls das aktuelle Objekt bearbeitet und nicht in die Zwischenablage Objekte hinzugefügt wurde. </summary>
        public bool Modified
        {
            get
            {
                // No object, a deleted object, no control or a disabled control all count as
                // unmodified without asking IsModified.
                if (Current == null)
                {
                    return false;
                }

                if (Current is IUserDeletableObject deletable && deletable.IsDeleted)
                {
                    return false;
                }

                if (!HasControl())
                {
                    return false;
                }

                if (!BaseControl.Enabled)
                {
                    return false;
                }

                return IsModified();
            }
        }
        #endregion

        #region Methoden und Delegaten

        /// <summary> Gibt zurück ob das Plugin einen Wert verarbeiten kann (Control auf dem ein Wert gefiltert werden soll) </summary>
        /// <param name="tObject"> Wert </param>
        /// <returns> true, falls hat zurückgeben </returns>
        protected virtual bool Handle(TObject tObject)
        {
            return true;
        }

        /// <summary> Überprüft, ob das Control unten rechts unter den Eigenschaften gesetzt werden kann. Wird aufgerufen, wenn unten rechts ein anderer Pin ausgewählt wird. </summary>
        /// <returns> true, falls das Control gesetzt werden kann, ansonsten false zurückgeben </returns>
        public bool Handle(object obj)
        {
            // Null, wrong types and deleted objects are rejected before the typed overload is
            // asked.
            if (obj == null || !(obj is TObject))
            {
                return false;
            }

            if (obj is IUserDeletableObject deletable && deletable.IsDeleted)
            {
                return false;
            }

            return Handle((TObject)obj);
        }

        /// <summary> Demnach wird der Datensatz im Pullypin gesetzt bzw. eingefügt. </summary>
        /// <param name="obj"> Das zu setzende bzw. einzufügende Objekt </param>
        /// <param name="enforceIfEqualWithCurrent"> Im Normalfall nicht überladen! Wird aufgerufen von Set(object) in der Plugin-Instanz! Ein Überladen beim Kind wird benutzt um das Setzen der Values "nochmals" anzustoßen, z.b. UserEditor mit Modified-Buttons. Nicht zum Überladen! </param>
        /// <remarks> Diese Methode nicht überladen, immer FillControl!!! </remarks>
        public void Set(object obj, bool enforceIfEqualWithCurrent = false)
        {
            Condition.ArgumentIsNotNull(obj, nameof(obj));
            Condition.ArgumentIs(obj, Handle, nameof(obj));

            // Setting the same instance again does nothing unless enforced. The old object's
            // handlers are removed first, so events from it are not received twice.
            if (!ReferenceEquals(obj, Current) || enforceIfEqualWithCurrent)
            {
                if (Current != null)
                {
                    Current.Changed -= Current_Changed;
                    Unregister();
                }

                Current = (TObject)obj;
                Current.Changed += Current_Changed;
                // Filling runs between BeginUpdate and EndUpdate, so the control shows the new
                // values at once rather than step by step.
                BaseControl.BeginUpdate();
                Register();
                FillControl();
                BaseControl.EndUpdate();
                OnChanged();
            }
        }

        /// <summary> Löscht die aktuellen Daten. </summary>
        public void Clear()
        {
            if (Current != null)
            {
                Current.Changed -= Current_Changed;
                Unregister();
                Current = null;

                // Detached while clearing, so clearing the inputs does not raise a change of its
                // own. OnChanged is raised once afterwards.
                BaseControl.Changed -= BaseControl_Changed;
                ClearControl();
                BaseControl.Changed += BaseControl_Changed;

                OnChanged();
            }
        }

        /// <summary> Fügt die Werte aus der Parameterliste in die PullypinControl ein. </summary>
        protected virtual void FillControl() {}

        /// <summary> Registriert die Ereignisbehandlungsmethoden der PullypinControl. </summary>
        protected virtual void Register() {}

        /// <summary> Hebt die Registrierung der PullypinControl-Ereignisse auf. </summary>
        protected virtual void Unregister() {}

        public sealed override void Reset()
        {
            BaseControl.BeginUpdate();
            ClearControl();

            // Versuch mit aktuellen Daten die Inputs wieder neu zu füllen
            if (Current != null)
            {
                FillControl();
            }

            BaseControl.EndUpdate();
            OnChanged();
        }

        /// <summary> Löscht alle erfassten Daten in den Eingabe-Controls. </summary>
        protected virtual void ClearControl() {}

        /// <summary>
        /// Exceptions are swallowed here, because this also runs while the control is being
        /// disposed.
        /// </summary>
        protected sealed override void UnPrepare()
        {
            try
            {
                if (Current != null)
                {
                    Current.Changed -= Current_Changed;
                    Unregister();
                }

                BaseControl.Changed -= BaseControl_Changed;

                #region Unprepare

                // A disposed control is not prepared back down.
                if (!BaseControl.IsDisposed)
                {
                    BaseControl.BeginUpdate();
                    UnPrepareControl();
                    BaseControl.EndUpdate();
                }

                #endregion
            }
            catch (Exception) {}
        }

        /// <summary> Initialisieren des Controls </summary>
        protected sealed override void Prepare()
        {
            // Subscribed before PrepareControl, so changes made while preparing raise Changed too.
            BaseControl.Changed += BaseControl_Changed;

            BaseControl.BeginUpdate();
            PrepareControl();
            BaseControl.EndUpdate();
        }

        /// <summary> Bereitet das Control vor. </summary>
        protected virtual void PrepareControl() {}

        /// <summary> Freigabe aller Ressourcen. </summary>
        /// <remarks> Diese Methode wird insbesondere dann aufgerufen, wenn das zugrunde liegende Control zerstört wird. </remarks>
        public override void Discard()
        {
            // Handlers on the current object are removed here. The base Discard then runs
            // UnPrepare, which removes them again without harm.
            if (Current != null)
            {
                Current.Changed -= Current_Changed;
                Unregister();
            }

            base.Discard();
        }

        /// <summary> Hebt die Vorbereitung des Controls auf. </summary>
        protected virtual void UnPrepareControl() {}

        /// <summary> Gibt an, ob das aktuelle Objekt geändert wurde. </summary>
        protected override bool IsModified()
        {
            return false;
        }

        /// <summary> Gibt an, ob das aktuelle Objekt gespeichert werden kann. </summary>
        protected override bool IsSavable()
        {
            return Current != null;
        }

        /// <summary> Erstellt die von diesem Plugin gebundelten Erweiterungen. </summary>
        public new System.Collections.Generic.IEnumerable<IExtensionContext> GetExtensions()
        {
            return base.GetExtensions().Cast<IExtensionContext>();
        }

        /// <summary> Erzeugt die Demand-Ereignisausschüttung. </summary>
        protected void OnDemand(TObject o)
        {
            Demand?.Invoke(this, new TypedEventArgs<object>(o));
        }

        /// <summary> Wird aufgerufen, wenn das BaseControl geändert wird. </summary>
        private void BaseControl_Changed(object sender, EventArgs e)
        {
            OnChanged();
        }

        /// <summary> Wird aufgerufen, wenn das Current offensichtlich geändert wird. </summary>
        private void Current_Changed(object sender, EventArgs e)
        {
            // OnChanged is raised only while the control counts as modified. CurrentChanged always
            // runs.
            if (Modified)
            {
                OnChanged();
            }
            CurrentChanged();
        }

        protected virtual void CurrentChanged(){}
        #endregion
    }
}
