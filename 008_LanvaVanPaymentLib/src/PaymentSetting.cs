using System.ComponentModel.DataAnnotations;
using LanvaVan.Base.Lib;
using LanvaVan.Payment.Lib.Properties;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Payment.Lib
{
    /// <summary>
    /// Repräsentiert die Einstellungen für die Ausführung von Zahlungsanweisungen, welche pro Mandant bestehen.
    /// </summary>
    public sealed class PaymentSetting : UserDeletableObject<IUserCreatedObject>
    {
        /// <summary>
        /// The optional accounts are kept as given and filtered through IfAvailable when read, so a
        /// getter may return null even though a value was stored.
        /// </summary>
        private IMainAccount _difference;
        private IInternalAccountType _mandates;
        private IMainAccount _payment;
        private IMainAccount _taxOffice;

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="PaymentSetting"/> Klasse,
        /// mit den angegebenen Werten.
        /// </summary>
        /// <param name="mandatoryClient">Der Mandant, für welchen die Einstellungen gelten.</param>
        /// <param name="difference">Das Gegenkonto für kleine Differenzen, falls vorhanden, andernfalls <c>null</c>.</param>
        /// <param name="payment">Das Zahlungskonto für die Bestimmung des <see cref="Zahlungszeitraums"/> einer Zahlungsanweisung, falls vorhanden, andernfalls <c>null</c>.</param>
        /// <param name="taxOffice">Das Konto für die Bestimmung des <see cref="Finanzamt.VatNumber">USt-IdNr.</see> einer Zahlungsanweisung, falls vorhanden, andernfalls <c>null</c>.</param>
        /// <param name="creditorId">Die Gläubiger ID (CRED) für die Erstellung von SEPA-Dateien.</param>
        /// <param name="mandates">Der Zugriff für die Bestimmung der Debitoren des Mandanten, falls vorhanden, andernfalls <c>null</c>.</param>
        /// <param name="fourEyesPrinciple">true wenn Erfassung und Ausführung unabhängig getrennt werden soll, andernfalls false.</param>
        /// <param name="dialogInstructionAfterBooking">true wenn nach Buchung der Zahlungsanweisung eine Erfassungstabelle geöffnet werden soll, sonst false.</param>
        /// <param name="dialogPayoutAfterBooking">true wenn nach Buchung der Verkaufsanweisung eine Verkaufstabelle geöffnet werden soll, sonst false.</param>
        /// <param name="templatePayoutReceipt">Der Name der Vorlage für die Verkaufsabrechnung zur Buchung der Verkaufsanweisung, falls vorhanden, andernfalls <c>null</c>.</param>
        /// <param name="dialogAcceptanceAfterBooking">true wenn nach Buchung der Verkaufsanweisung eine Abrechnungstabelle geöffnet werden soll, sonst false.</param>
        /// <param name="templateAcceptanceReceipt">Der Name der Vorlage für die Belegart für die automatische Abrechnung nach Buchung der Verkaufsanweisung, falls vorhanden, andernfalls <c>null</c>.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="mandatoryClient"/> is <see langword="null"/>.
        /// </exception>
        public PaymentSetting(IMandatoryClient mandatoryClient, IMainAccount difference, IMainAccount payment, IMainAccount taxOffice, string creditorId, IInternalAccountType mandates, bool fourEyesPrinciple, bool dialogInstructionAfterBooking, bool dialogPayoutAfterBooking, string templatePayoutReceipt, bool dialogAcceptanceAfterBooking, string templateAcceptanceReceipt)
        {
            // Only the client is required; every account, the creditor id and the templates may be
            // null.
            Condition.ArgumentIsNotNull(mandatoryClient, nameof(mandatoryClient));
            MandatoryClient = mandatoryClient;
            Difference = difference;
            Payment = payment;
            TaxOffice = taxOffice;
            CreditorId = creditorId;
            Mandates = mandates;
            FourEyesPrinciple = fourEyesPrinciple;
            DialogInstructionAfterBooking = dialogInstructionAfterBooking;
            DialogPayoutAfterBooking = dialogPayoutAfterBooking;
            TemplatePayoutReceipt = templatePayoutReceipt;
            DialogAcceptanceAfterBooking = dialogAcceptanceAfterBooking;
            TemplateAcceptanceReceipt = templateAcceptanceReceipt;
        }

        /// <summary>
        /// Ruft die Gläubiger ID (CRED) ab.
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.DisplayNameCreditorId))]
        public string CreditorId { get; private set; }

        /// <summary>
        /// Ruft einen Wert ab, der bestimmt, ob der Dialog zum Buchen der Abrechnung für die
        /// Verkaufsanweisung nach Buchung der Verkaufsanweisungen geöffnet werden soll.
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.DisplayNameDialogAcceptanceAfterBooking))]
        public bool DialogAcceptanceAfterBooking { get; private set; }

        /// <summary>
        /// Ruft den Name der Vorlage für die Belegart für die automatische Abrechnung nach Buchung der
        /// Verkaufsanweisung ab.
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.DisplayNameTemplateAcceptanceReceipt))]
        public string TemplateAcceptanceReceipt { get; private set; }

        /// <summary>
        /// Ruft den Name der Vorlage für die Verkaufsabrechnung zur Buchung der Verkaufsanweisung ab.
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.DisplayNameTemplatePayoutReceipt))]
        public string TemplatePayoutReceipt { get; private set; }

        /// <summary>
        /// Ruft einen Wert ab, der bestimmt, ob Erfassung und Ausführung unabhängig getrennt werden soll, andernfalls false.
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.DisplayNameFourEyesPrinciple))]
        public bool FourEyesPrinciple { get; private set; }

        /// <summary>
        /// Ruft einen Wert ab der bestimmt, ob eine Erfassungstabelle nach Buchung der Zahlungsanweisung geöffnet werden soll, sonst false.
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.DisplayNameDialogInstructionAfterBooking))]
        public bool DialogInstructionAfterBooking { get; private set; }

        /// <summary>
        /// Ruft einen Wert ab der bestimmt, ob eine Verkaufstabelle nach Buchung der Zahlungsanweisung geöffnet werden soll, sonst false.
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.DisplayNameDialogPayoutAfterBooking))]
        public bool DialogPayoutAfterBooking { get; private set; }

        /// <summary>
        /// Ruft das Gegenkonto für kleine Differenzen ab, falls vorhanden, anderenfalls <c>null</c>.
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.DisplayNameDifferenceAccount))]
        public IMainAccount Difference
        {
            // Reads go through IfAvailable on each access, so the result can change when the
            // account's availability changes, without this object being set again.
            get { return _difference.IfAvailable(); }
            private set { _difference = value; }
        }

        /// <summary>
        /// Ruft der Zugriff auf den Debitoren des Mandanten für Ausführung der Zahlungsanweisung ab,
        /// falls vorhanden, anderenfalls <c>null</c>.
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.DisplayNameMandates))]
        public IInternalAccountType Mandates
        {
            get { return _mandates.IfAvailable(); }
            private set { _mandates = value; }
        }

        /// <summary>
        /// Ruft die Mandant ab, für welchen die Zahlungsanweisung verwendet wird.
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.DisplayNameMandatoryClient))]
        public IMandatoryClient MandatoryClient { get; }

        /// <summary>
        /// Ruft das Zahlungskonto für die Bestimmung des <see cref="Zahlungszeitraum"/> einer Zahlungsanweisung, falls vorhanden,
        /// andernfalls <c>null</c>.
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.DisplayNamePaymentAccount))]
        public IMainAccount Payment
        {
            get { return _payment.IfAvailable(); }
            private set { _payment = value; }
        }

        /// <summary>
        /// Ruft das Konto für die Bestimmung der <see cref="Finanzamt.VatNumber">USt-IdNr.</see> einer Zahlungsanweisung,
        /// falls vorhanden, andernfalls <c>null</c>.
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.DisplayNameTaxOffice))]
        public IMainAccount TaxOffice
        {
            get { return _taxOffice.IfAvailable(); }
            private set { _taxOffice = value; }
        }

        /// <summary>
        /// Gibt eine Zeichenfolge zurück, die diese Einstellungen darstellt.
        /// </summary>
        /// <returns>Eine Zeichenfolge die diese Einstellungen darstellt.</returns>
        public override string ToString()
        {
            // Uses a format resource with the client as its only argument.
            return string.Format(Resources.ToStringPaymentSetting, MandatoryClient);
        }
    }
}
