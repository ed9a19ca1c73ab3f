using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using MelnoFen.Kernel.Attributes;
using MelnoFen.Kernel.Interfaces;
using LanvaVan.MelnoFen.Lib.Properties;

namespace LanvaVan.MelnoFen.Lib
{
    /// <typeparam name="TObject"> Typ des zu löschenden UserDeletableObject. </typeparam>
    /// <remarks> Wenn nur bestimmte DataAccessExceptions einen Wiederholungsversuch ohne Abfrage ermöglichen sollen: Eigene PluginTransactionRepeater-Implementierung bereitstellen, die einfach auf die entsprechende Lib-Version des PluginTransactionRepeaters umschaltet, falls die DataAccessException den angepassten Anforderungen enstpricht. </remarks>
    public abstract class TemplatePluginContextFunctionDelete<TObject> : TemplatePluginContextFunctionAccess<TObject>
        where TObject : class, IUserDeletableObject
    {
        #region Felder

        /// <summary> Enthält Details zu den fehlgeschlagenen Löschbestätigungen. </summary>
        private string _deletionConfirmationDetails = string.Empty;

        #endregion

        #region Konstruktion

        protected TemplatePluginContextFunctionDelete()
        {
            // By default only one object is allowed, because the collection overload of Call
            // always throws.
            RestrictToSingleObject = true;
            CaptionSingular = Resources.MenuCaption;
            Category = ContextFunctionCategory.Delete;
            Shortcut = Keys.Delete;
            Rank = "9";
            Image = Resources.Delete;
        }

        #endregion

        #region Eigenschaften

        /// <summary> Fehlertitel. </summary>
        protected string ErrorCaption { get; set; } = string.Empty;

        /// <summary> Fehlertext. </summary>
        protected string ErrorText { get; set; }

        /// <summary> Text im Hinweisdialog. </summary>
        protected string MessageTextNotDeletable { get; set; }

        /// <summary> Fragetitel. </summary>
        protected string QuestionCaption { get; set; }

        /// <summary> Fragetext. </summary>
        protected string QuestionText { get; set; }

        #endregion

        #region benötigte Plugins

        /// <summary> Model-Facade-Plugin, um zu löschende Daten zu ermitteln bzw. zu löschen. </summary>
        [Requirement]
        public IPluginModelFacade PluginModelFacade { get; set; }

        /// <summary> Plugin, um DML-Transaktionen mit Wiederholungsmöglichkeiten (falls gestattet) zu starten. </summary>
        [Requirement]
        public IPluginTransactionRepeater PluginTransactionRepeater { get; set; }

        #endregion

        #region Methoden

        /// <summary> Ausführen. </summary>
        /// <exception cref="NotSupportedException"> Wird immer ausgelöst, da #TemplatePluginContextFunctionDelete nur eine Call-Methode bereitstellt, die ein einzelnes Objekt entgegennimmt. </exception>
        protected sealed override void Call(IEnumerable<TObject> objs)
        {
            throw new NotSupportedException();
        }

        /// <summary> Ausführen. </summary>
        protected override void Call(TObject obj)
        {
            // Checks run in order: the facade rule, then the extended confirmers, then the user
            // question. Deletion happens only when all three pass.
            if (!PluginModelFacade.ExecuteAllowDeletePredicate(obj))
            {
                var text = GetMessageTextNotDeletable(obj);
                MessageBox.Show(text, CaptionSingular.TrimEnd('.'),
                                MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            if (!CheckExtendedDeletionConfirmations(obj))
            {
                ShowMessageNotSuccessfulExtendDeletionConfirmations();
                return;
            }

            if (ConfirmDeletion(obj))
            {
                Delete(obj);
            }
        }

        /// <summary> Überprüft alle Plugins des Typs IPluginDeletionConfirmer und sammelt alle auslösenden Plugins. </summary>
        /// <returns> True, wenn alle Überprüfungen erfolgreich waren, ansonsten false. </returns>
        protected bool CheckExtendedDeletionConfirmations(TObject @object)
        {
            var deletionConfirmations = new StringBuilder();
            var isSuccessfull = true;

            // Every confirmer is asked, even after one refuses, so the message lists every reason
            // at once.
            foreach (var confirmer in GetDeletionConfirmers())
            {
                var confirmation = confirmer.CanDelete(@object);
                if (confirmation.CanNotDelete)
                {
                    isSuccessfull = false;
                    deletionConfirmations.AppendLine(confirmation.Message);
                }
            }

            if (!isSuccessfull)
            {
                // Details are stored only on failure. After a success the text from an earlier
                // failure stays in place.
                _deletionConfirmationDetails = deletionConfirmations.ToString();
            }
            return isSuccessfull;
        }

        /// <summary> Fragt nach Bestätigung des Löschvorgangs. </summary>
        protected virtual bool ConfirmDeletion(TObject obj)
        {
            // QuestionText is a format string. {0} receives the object.
            string question = string.Format(QuestionText, obj);
            return DialogResult.Yes == MessageBox.Show(question, QuestionCaption,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
        }

        /// <summary> Definiert die Berechtigungsabfrage. </summary>
        protected sealed override void DefineAccess()
        {
            base.DefineAccess();
        }

        /// <summary>
        ///     Löscht das ausgewählte Objekt. Wird sofort eine DataAccessException ausgelöst
        ///     (Fremdschlüsselverletzung), erfolgt eine nachtägliche Abfrage, ob man es erneut versuchen
        ///     will (andere Entwickler könnten möglicherweise zwischenzeitlich Verknüpfungen gelöscht
        ///     haben).
        /// </summary>
        protected virtual void Delete(TObject obj)
        {
            // A clone per deletion, so the retry texts set here do not change the shared repeater.
            var repeater = PluginTransactionRepeater.Clone();
            repeater.QuestionRetryText = ErrorText;
            repeater.QuestionRetryCaption = ErrorCaption;
            repeater.Start(() => PluginModelFacade.Delete(obj));
        }

        /// <summary> Liefert die Text für den anzuzeigenden Dialog, wenn das Objekt nicht gelöscht werden kann. </summary>
        protected virtual string GetMessageTextNotDeletable(TObject obj)
        {
            return Resources.MessageTextDefaultObjectNotDeletable;
        }

        protected override bool Handle(TObject obj)
        {
            // Only persisted, deletable objects of the context's main type are offered. With no
            // main type the function does not apply.
            return obj.IsPersisted && obj.IsDeletable && Context.Main != null && Context.Main.IsInstanceOfType(obj);
        }

        protected void ShowMessageNotSuccessfulExtendDeletionConfirmations()
        {
            MessageBox.Show(_deletionConfirmationDetails, ErrorCaption);
        }

        private IEnumerable<IPluginDeletionConfirmer<TObject>> GetDeletionConfirmers()
        {
            // Materialized so the confirmer list is taken once per check.
            return Kernel.GetPlugins<IPluginDeletionConfirmer<TObject>>().ToList();
        }

        #endregion
    }
}
