using System;
using System.ComponentModel.DataAnnotations;
using System.Text;
using LanvaVan.Base.Lib;
using LanvaVan.Payment.Lib.Properties;
using LanvaVan.MelnoFen.Lib;
using LanvaVan.Connectors.Lib;

namespace LanvaVan.Payment.Lib
{
    /// <summary>
    /// Repräsentiert eine Zahlungsanweisung.
    /// </summary>
    public class Instruction : UserDeletableObject<IUserCreatedObject>
    {
        /// <summary>
        /// Each of these three states can be set only once through its property and never cleared,
        /// so the states move forward only.
        /// </summary>
        private InstructionBooking _booking;
        private InstructionExecution _execution;
        private InstructionOrder _order;

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="Instruction"/> Klasse,
        /// mit den angegebenen Daten.
        /// </summary>
        /// <param name="openItem">Der offene Posten, für den die Zahlungsanweisung erteilt wurde.</param>
        /// <param name="mandate">Das Mandat, für das die Zahlungsanweisung erteilt wurde.</param>
        /// <param name="date">
        /// Das Datum zum Ausführungszeitpunkt (Payingdatum).
        /// <para/>
        /// Mit entsprechenden Einstellungen in <see cref="IPaymentSetting"/> können auf dem offenen
        /// Posten mehrfache Zahlungsanweisungen mit unterschiedlichen Zahlungsdatum definiert
        /// werden.
        /// </param>
        /// <param name="clearing">Der auszugleichende Betrag.</param>
        /// <param name="paying">
        /// Der zu zahlende Betrag.
        /// <para/>
        /// Bei Differenzen ist dieser Wert kleiner als <paramref name="clearing"/>, z. B. aufgrund
        /// von Skonto.
        /// </param>
        /// <param name="target">Die Zielbankverbindung bzw. An-Konto.</param>
        /// <param name="source">Das Bankkonto bzw. Von-Konto.</param>
        /// <param name="uid">Die zu verwendende UID (Verwendungszweck).</param>
        /// <param name="readyToExecute">true wenn bereit zur Ausführung, sonst false was einer Aufnahmedialogbestätigung entspricht.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="openItem"/>, <paramref name="target"/>, <paramref name="source"/> are <see langword="null"/>.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="date"/>, <paramref name="clearing"/>, <paramref name="paying"/>, <paramref name="uid"/>
        /// are invalid.
        /// </exception>
        public Instruction(IOpenItemAccount openItem, IInternalAccount mandate, DateTime date, decimal clearing, decimal paying, BankContact target, IMainAccount source, string uid, bool readyToExecute = false)
        {
            Condition.ArgumentIsNotNull(openItem, nameof(openItem));
            Condition.ArgumentIsDate(date, nameof(date));
            Condition.ArgumentIsNotNull(target, nameof(target));
            Condition.ArgumentIsNotNull(source, nameof(source));
            Condition.ArgumentIsNotNull(uid, nameof(uid));
            // Both amounts must have at most two decimal places, which ToStringShort and
            // DifferencePercentage rely on.
            Condition.ArgumentIsRound(clearing, 2, nameof(clearing), "Der auszugleichende Betrag hat mehr als zwei Nachkommastellen.");
            Condition.ArgumentIsRound(paying, 2, nameof(paying), "Der zu zahlende Betrag hat mehr als zwei Nachkommastellen.");

            OpenItem = openItem;
            // The mandate is not checked and may be null.
            Mandate = mandate;
            // Only the date part is kept, so a time of day passed in is dropped.
            Date = date.Date;
            Clearing = clearing;
            Paying = paying;
            Source = source;
            // Missing target fields become empty strings, so the matching code and comparisons
            // never see null here.
            TargetName = target.Name ?? string.Empty;
            TargetAccountNumber = target.Number ?? string.Empty;
            TargetBank = target.Bank ?? string.Empty;
            TargetBankCodeNumber = target.BankCodeNumber ?? string.Empty;
            TargetBic = target.Bic ?? string.Empty;
            TargetIban = target.Iban ?? string.Empty;
            // The owner name is cut to at most 100 characters.
            TargetOwner = target.Owner?.LeftMax(100) ?? string.Empty;
            Uid = uid;
            ReadyToExecute = readyToExecute;
        }

        /// <summary>
        /// Ruft die Bankbewegung ab, in dessen Wert für diese Zahlungsanweisung verwendet wurde.
        /// </summary>
        /// <value>Die Bankbewegung, falls vorhanden, andernfalls <c>null</c>.</value>
        public BankMovement BankMovement
        {
            get { return _execution?.BankMovement; }
        }

        /// <summary>
        /// Ruft einen Wert ab, der bestimmt, ob diese Zahlungsanweisung verbucht wurde.
        /// </summary>
        /// <value><c>true</c>, falls die Zahlungsanweisung verbucht wurde, andernfalls <c>false</c>.</value>
        public bool Booked
        {
            get { return _booking != null; }
        }

        /// <summary>
        /// Ruft die Verbuchung dieser Zahlungsanweisung ab oder legt diese fest.
        /// </summary>
        /// <value>Die Verbuchung der Zahlungsanweisung, falls vorhanden, andernfalls <c>null</c>.</value>
        /// <exception cref="System.ArgumentNullException"><paramref name="value"/> ist <see langword="null"/>.</exception>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="value"/> verweißt auf eine andere Zahlungsanweisung.
        /// </exception>
        /// <exception cref="System.InvalidOperationException">Zahlungsanweisung wurde bereits als verbucht gekennzeichnet.</exception>
        public InstructionBooking Booking
        {
            get { return _booking; }
            set
            {
                // Booking may be set only once; a second assignment throws even with the same
                // value.
                if (Booked)
                {
                    throw new InvalidOperationException("Zahlungsanweisung wurde bereits als verbucht gekennzeichnet.");
                }
                Condition.ArgumentIsNotNull(value, nameof(value));
                // The booking must point back to this very instance, which keeps the two objects
                // linked both ways.
                Condition.ArgumentIs(value, v => v.Instruction == this, nameof(value), "Die Verbuchung bezieht sich auf eine andere Zahlungsanweisung.");
                _booking = value;
            }
        }

        /// <summary>
        /// Ruft den auszugleichenden Betrag der Zahlungsanweisung ab.
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.DisplayNameClearing))]
        [DisplayFormat(DataFormatString = "C")]
        public decimal Clearing { get; }

        /// <summary>
        /// Ruft das Datum über das Erteilen der Zahlungsanweisung ab.
        /// </summary>
        public DateTime Date { get; }

        /// <summary>
        /// Ruft den Wert ab, um den die Zahlungsanweisung vom auszugleichenden Betrag abweicht.
        /// <para/>
        /// In der Regel wird dieser Wert für Skonto verwendet, kann jedoch für jedwedige Differenzen verwendet werden.
        /// Aus diesem Grund binden bestimmte Operationen diesen Wert zur Weiterverarbeitung an eine Kontoart. 
        /// </summary>
        public decimal Difference
        {
            get { return Clearing - Paying; }
        }

        /// <summary>
        /// Ruft die Prozentangabe/-wert ab, mit welchem die Zahlungsanweisung vom auszugleichenden Betrag abweicht.
        /// <para/>
        /// In der Regel wird dieser Wert für Skonto verwendet, kann jedoch für jedwedige Differenzen verwendet werden.
        /// </summary>
        public decimal DifferencePercentage
        {
            // Example: Clearing 200.00 and Paying 194.00 give 100 - 97.00 = 3.00. Clearing 0
            // raises DivideByZeroException.
            get { return 100 - Math.Round(100 * Paying / Clearing, 2); }
        }

        /// <summary>
        /// Ruft einen Wert ab, der bestimmt, ob diese Zahlungsanweisung ausgeführt wurde.
        /// </summary>
        /// <value><c>true</c>, falls Zahlungsanweisung ausgeführt wurde, andernfalls <c>false</c>.</value>
        public bool Executed
        {
            get { return _execution != null; }
        }

        /// <summary>
        /// Ruft die Ausführung dieser Zahlungsanweisung ab oder legt diese fest.
        /// </summary>
        /// <value>Die Ausführung der Zahlungsanweisung, falls vorhanden, andernfalls <c>null</c>.</value>
        /// <exception cref="System.ArgumentNullException"><paramref name="value"/> ist <see langword="null"/>.</exception>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="value"/> verweißt auf eine andere Zahlungsanweisung.
        /// </exception>
        /// <exception cref="System.InvalidOperationException">Zahlungsanweisung wurde bereits als ausgeführt gekennzeichnet.</exception>
        public InstructionExecution Execution
        {
            get { return _execution; }
            set
            {
                // Execution may be set only once; it links the instruction to a bank movement,
                // which BankMovement and IsOpen read.
                if (Executed)
                {
                    throw new InvalidOperationException("Zahlungsanweisung wurde bereits als ausgeführt gekennzeichnet.");
                }
                Condition.ArgumentIsNotNull(value, nameof(value));
                Condition.ArgumentIs(value, v => v.Instruction == this, nameof(value), "Die Ausführung bezieht sich auf eine andere Zahlungsanweisung.");
                _execution = value;
            }
        }

        /// <summary>
        /// Ruft einen Wert ab, der bestimmt, ob die Zahlungsanweisung entsprechend dem offenen Posten eine Lastschrift bzw. SOLL ist.
        /// </summary>
        public bool IsCorrespondentDebit
        {
            // The sign of Paying decides the direction; a zero amount counts as not a debit.
            get { return Paying > 0m; }
        }

        /// <summary>
        /// Ruft einen Wert ab, der bestimmt, ob diese Zahlungsanweisung offen ist, was der Fall ist, wenn sie übermittelt
        /// wurde und noch nicht ausgeführt wurde.
        /// </summary>
        public bool IsOpen
        {
            // Open means sent but not yet matched to a bank movement; an instruction that was
            // never sent is not open.
            get { return Transmitted && !Executed; }
        }

        /// <summary>
        /// Ruft das Mandat ab, in der der offene Posten verwaltet wird.
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.DisplayNameMandate))]
        public IInternalAccount Mandate { get; }

        /// <summary>
        /// Ruft den offenen Posten ab, in der die Zahlungsanweisung erteilt wurde.
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.DisplayNameOpenItem))]
        public IOpenItemAccount OpenItem { get; }

        /// <summary>
        /// Ruft den zu zahlenden Betrag der Zahlungsanweisung ab.
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.DisplayNamePaying))]
        [DisplayFormat(DataFormatString = "C")]
        public decimal Paying { get; }

        /// <summary>
        /// Ruft den abzugleichenden Wert der Zahlungsanweisung mit der Bankbewegung ab.
        /// <para/>
        /// Für gewöhnlich wird der absolute Wert von <see cref="Paying"/> verwendet, weshalb sein Name nur irreführend erscheinen können.
        /// Tatsächlich wird dieser Wert bei der Klasse <see cref="BankMovement"/> verwendet sowie, falls vorhanden, dieser Wert
        /// mit der <see cref="InstructionExecution"/> verknüpft wird, welche Bank- und Zahlungsanweisung in einer Hülle zusammenfasst.
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.DisplayNamePayingAmount))]
        [DisplayFormat(DataFormatString = "C")]
        public decimal PayingAmount
        {
            // Bank movements are compared on the unsigned amount, so -150.00 and 150.00 both give
            // 150.00.
            get { return Math.Abs(Paying); }
        }

        /// <summary>
        /// Ruft den UID (Verwendungszweck) der Zahlungsanweisung ab oder legt diesen fest.
        /// </summary>
        public string Purpose { get; set; }

        /// <summary>
        /// Ruft einen Wert ab der bestimmt, ob die Zahlungsanweisung bereit zur Ausführung ist, oder legt diesen fest.
        /// </summary>
        public bool ReadyToExecute { get; set; }

        /// <summary>
        /// Ruft das Haben-Konto des offenen Postens ab.
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.DisplayNameSource))]
        public IMainAccount Source { get; }

        /// <summary>
        /// Ruft die Zielbankverbindung bzw. <see cref="Connectors.Lib.IBanking">FinTS</see> An-Konto ab.
        /// Es ist der Debitor bzw. Kunde des offenen Postens.
        /// </summary>
        [Display(ResourceType = typeof(Resources), Name = nameof(Resources.DisplayNameTarget))]
        public BankContact Target
        {
            get
            {
                // A new object is built on each read, so changes made to the returned contact do
                // not reach the instruction.
                var result = new BankContact
                {
                    Bank = TargetBank,
                    BankCodeNumber = TargetBankCodeNumber,
                    Number = TargetAccountNumber,
                    Iban = TargetIban,
                    Owner = TargetOwner,
                    Bic = TargetBic,
                    Name = TargetName
                };
                return result;
            }
        }
        /// <summary>
        /// Ruft die Kontonummer eines Debitors ab.
        /// </summary>
        public string TargetAccountNumber { get; set; }

        /// <summary>
        /// Ruft den Bankname des Debitors ab.
        /// </summary>
        public string TargetBank { get; }

        /// <summary>
        /// Ruft die Bankleitzahl des Debitors ab.
        /// </summary>
        public string TargetBankCodeNumber { get; }

        /// <summary>
        /// Ruft die BIC des Debitors ab.
        /// </summary>
        public string TargetBic { get; }

        /// <summary>
        /// Ruft die IBAN des Debitors ab.
        /// </summary>
        public string TargetIban { get; }

        /// <summary>
        /// Ruft den Kontoname des Debitors ab.
        /// </summary>
        public string TargetName { get; }

        /// <summary>
        /// Ruft den Kontoinhaber des Debitors ab.
        /// </summary>
        public string TargetOwner { get; }

        /// <summary>
        /// Ruft das Übersendungsprotokoll dieser Zahlungsanweisung ab oder legt diese fest.
        /// </summary>
        /// <value>Die Übersendung der Zahlungsanweisung, falls vorhanden, andernfalls <c>null</c>.</value>
        /// <exception cref="System.ArgumentNullException"><paramref name="value"/> ist <see langword="null"/>.</exception>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="value"/> verweißt auf eine andere Zahlungsanweisung.
        /// </exception>
        /// <exception cref="System.InvalidOperationException">Zahlungsanweisung wurde bereits als übermittelt gekennzeichnet.</exception>
        public InstructionOrder Order
        {
            get { return _order; }
            set
            {
                // The order may be set only once; this state cannot be reverted.
                if (Transmitted)
                {
                    throw new InvalidOperationException("Zahlungsanweisung wurde bereits als übermittelt gekennzeichnet.");
                }
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }
                // The order must refer to this instance, which keeps the link two-way like Booking
                // and Execution.
                if (value.Instruction != this)
                {
                    throw new ArgumentException("Übertragungsprotokoll bezieht sich nicht auf diese Zahlungsanweisung");
                }
                _order = value;
            }
        }

        /// <summary>
        /// Ruft die Übermittlungszeit der Zahlungsanweisung ab.
        /// Bei nicht vorhandenen Übersendungsprotokoll wird <c>null</c> geliefert.
        /// </summary>
        public DateTime? TransmissionTimestamp
        {
            get { return Order?.TransmissionTime; }
        }

        /// <summary>
        /// Ruft einen Wert ab der bestimmt, ob die Zahlungsanweisung an der Bank übermittelt wurde.
        /// </summary>
        public bool Transmitted
        {
            get { return Order != null; }
        }

        /// <summary>
        /// Ruft den UID (Identitätsnummer) der Zahlungsanweisung ab.
        /// Die Identitätsnummer ist die Nummer, welche bei einer Änderung als Methode/Filter
        /// zum Iterieren von geänderten Objektversionen verwendet wird.
        /// Sie wird im ersten Objekt einer Versionenkette generiert und allen Objekten in dieser
        /// Kette zugewiesen.
        /// </summary>
        public string Uid { get; }

        /// <summary>
        /// Ruft einen Wert ab, der bestimmt, ob diese Zahlungsanweisung derart ist, das die
        /// Bank- als auch Zahlungsanweisung sich bis auf IsDeleted, IsNew und ReadyToExecute
        /// exakt gleichen.
        /// </summary>
        /// <param name="other">Die andere Zahlungsanweisung.</param>
        /// <returns><c>true</c> falls die angegebene Zahlungsanweisung dieser entspricht, andernfalls <c>false</c>.</returns>
        public bool ExistRelationTo(Instruction other)
        {
            return GetExistRelationTo(other, TimeSpan.Zero);
        }

        public bool ExistRelationTo(Instruction other, TimeSpan maxTimeSpan)
        {
            return GetExistRelationTo(other, maxTimeSpan);
        }

        /// <summary>
        /// Detects the same instruction stored again with only ReadyToExecute switched, typically
        /// one copy deleted and one new.
        /// </summary>
        private bool GetExistRelationTo(Instruction other, TimeSpan maxTimeSpan)
        {
            // Returns false for a null other, so callers need not check it first.
            if (other.IsNull() || OpenItem != other.OpenItem)
                return false;

            // An equal ReadyToExecute flag never counts as a relation; the two copies must differ
            // in it.
            if (ReadyToExecute == other.ReadyToExecute)
                return false;
            //
            // Felder (außer IsDeleted, IsNew und ReadyToExecute) müssen gleich sein.
            //
            if (OpenItem != other.OpenItem || Mandate != other.Mandate || Date != other.Date || Clearing != other.Clearing || Paying != other.Paying || Source != other.Source || TargetName != other.TargetName ||
                TargetAccountNumber != other.TargetAccountNumber || TargetBank != other.TargetBank || TargetBankCodeNumber != other.TargetBankCodeNumber || Target.Bic != other.TargetBic || TargetIban != other.TargetIban ||
                TargetOwner != other.TargetOwner || Uid != other.Uid)
                return false;

            // If both are deleted there is no live successor, so there is no relation.
            if (IsDeleted && other.IsDeleted)
                return false;

            // With a zero span the time check is skipped and any gap is accepted.
            if (maxTimeSpan != TimeSpan.Zero)
            {
                // first is the deleted copy if one exists and second is the other one; if neither
                // is deleted, first is other and second is this.
                var first = IsDeleted ? this : other;
                var second = first.IsDeleted ? other : this;
                // Example: deleted at 10:00:00 and the new one created at 10:00:03 with a 5-second
                // limit gives 3 s <= 5 s, so the result is true.
                return second.TimeCreation - first.TimeDeletion <= maxTimeSpan;
            }
            return true;
        }

        /// <summary>
        /// Gibt eine Zeichenfolge zurück, die diese Zahlungsanweisung darstellt.
        /// </summary>
        /// <returns>Eine Zeichenfolge die diese Zahlungsanweisung darstellt.</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            // Needs OpenItem.MainAccount, which the constructor does not check for null.
            sb.Append(OpenItem.MainAccount.Number + " - ");
            sb.Append(OpenItem.ToString());
            sb.Append(" " + ToStringShort());
            return sb.ToString().Trim();
        }

        /// <summary>
        /// Gibt eine Zeichenfolge zurück, die diese Zahlungsanweisung kurz darstellt.
        /// </summary>
        /// <returns>Eine Zeichenfolge die diese Zahlungsanweisung kurz darstellt.</returns>
        public string ToStringShort()
        {
            var sb = new StringBuilder();
            sb.Append(OpenItem.TermsStart.ToShortDateString()
                      + " " +
                      Date.ToShortDateString());

            // When the amounts differ the string shows clearing minus difference equals paying,
            // all unsigned, for example "200,00-6,00=194,00" depending on culture.
            if (Clearing != Paying)
            {
                sb.Append(" " + Math.Abs(Clearing).ToString("#,##0.00") + "-");
                sb.Append(Math.Abs(Clearing - Paying).ToString("#,##0.00") + "=");
                sb.Append(Math.Abs(Paying).ToString("#,##0.00"));
            }
            else
            {
                sb.Append(" " + Math.Abs(Paying).ToString("#,##0.00"));
            }
            return sb.ToString();
        }
    }
}
