/*
 * Holds one bank statement line for a main account. The constructor fixes every statement field,
 * and only Account, Balance and Booking can change afterwards. Balance also remembers the first
 * non-zero value it receives in BalanceOriginal. The PreBalance properties subtract Amount from
 * these balances to give the balance before this movement. A BankMovementBooking can be attached
 * only if it points back to this movement, and Booked and CircleId read from it. Display
 * attributes take their captions from the resource file, and JsonIgnore keeps the account and
 * booking links out of Newtonsoft JSON.
 */
using LanvaVan.Payment.Lib.Properties;
using LanvaVan.MelnoFen.Lib;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Linq;
using System.Transactions;

namespace LanvaVan.Payment.Lib
{
    [DebuggerDisplay("EntryDate = {EntryDate} Amount = {Amount} Balance = {Balance} EndToEndId = {EndToEndId}")]
    public class BankMovement : UserCreatedObject
    {
        /// <summary>
        /// Backing field for Balance, so the setter can also fill BalanceOriginal.
        /// </summary>
        private decimal _balance;
        private BankMovementBooking _booking;

        /// <summary>
        /// Every string argument and the purpose array go through Condition.ArgumentIsNotNull, but
        /// account and the numeric and date values are stored as given.
        /// </summary>
        public BankMovement(LanvaVan.Base.Lib.IMainAccount account, string sortCode, string bankAccountNumber, string correspondentSortCode, string correspondentBankAccountNumber, string correspondentName,
                            string primaNotaNumber, string transactionType, decimal amount, string currency, DateTime entryDate, DateTime valueDate, string endToEndId, string mandate,
                            string creditor, params string[] purposeLines)
        {
            LanvaVan.MelnoFen.Lib.Condition.ArgumentIsNotNull(sortCode, "sortCode");
            LanvaVan.MelnoFen.Lib.Condition.ArgumentIsNotNull(bankAccountNumber, "bankAccountNumber");
            LanvaVan.MelnoFen.Lib.Condition.ArgumentIsNotNull(correspondentSortCode, "correspondentSortCode");
            LanvaVan.MelnoFen.Lib.Condition.ArgumentIsNotNull(correspondentBankAccountNumber, "correspondentBankAccountNumber");
            LanvaVan.MelnoFen.Lib.Condition.ArgumentIsNotNull(correspondentName, "correspondentName1");
            LanvaVan.MelnoFen.Lib.Condition.ArgumentIsNotNull(primaNotaNumber, "primaNotaNumber");
            LanvaVan.MelnoFen.Lib.Condition.ArgumentIsNotNull(transactionType, "transactionType");
            LanvaVan.MelnoFen.Lib.Condition.ArgumentIsNotNull(currency, "currency");
            LanvaVan.MelnoFen.Lib.Condition.ArgumentIsNotNull(endToEndId, "endToEndId");
            LanvaVan.MelnoFen.Lib.Condition.ArgumentIsNotNull(mandate, "mandate");
            LanvaVan.MelnoFen.Lib.Condition.ArgumentIsNotNull(creditor, "creditor");
            LanvaVan.MelnoFen.Lib.Condition.ArgumentIsNotNull(purposeLines, "purposeLines");

            this.Account = account;
            this.SortCode = sortCode;
            this.BankAccountNumber = bankAccountNumber;
            this.CorrespondentSortCode = correspondentSortCode;
            this.CorrespondentBankAccountNumber = correspondentBankAccountNumber;
            this.CorrespondentName = correspondentName;
            this.PrimaNotaNumber = primaNotaNumber;
            // TransactionType and EndToEndId are stored after LeftMax with 50 and 35, so the
            // stored text can differ from the input.
            this.TransactionType = transactionType.LeftMax(50);
            this.Amount = amount;
            this.Currency = currency;
            this.EntryDate = entryDate;
            this.ValueDate = valueDate;
            this.EndToEndId = endToEndId.LeftMax(35);
            this.Mandate = mandate;
            this.Creditor = creditor;
            this.PurposeLines = purposeLines;
            // An empty purposeLines array gives an empty Purpose rather than a joined string, so
            // Purpose is non-null for ToString.
            this.Purpose = purposeLines.Any() ? purposeLines.Concat(Environment.NewLine).LeftMax(404) : string.Empty;
        }


        [Display(ResourceType = typeof(Resources), Name = "DisplayNameAccount")]
        [JsonIgnore]
        public LanvaVan.Base.Lib.IMainAccount Account { get; set; }
        [Display(ResourceType = typeof(Resources), Name = "DisplayNameAmount")]
        [DisplayFormat(DataFormatString = "C")]
        public decimal Amount { get; }
        [Display(ResourceType = typeof(Resources), Name = "DisplayNameBalance")]
        [DisplayFormat(DataFormatString = "C")]
        public decimal Balance
        {
            get => _balance;
            // BalanceOriginal is taken only while it is still zero. For example, setting 100 and
            // then 150 leaves BalanceOriginal at 100, but setting 0 and then 80 leaves it at 80.
            set
            {
                _balance = value;
                if (this.BalanceOriginal == decimal.Zero)
                    this.BalanceOriginal = value;
            }
        }
        [Display(ResourceType = typeof(Resources), Name = "DisplayNameBalanceOriginal")]
        [DisplayFormat(DataFormatString = "C")]
        public decimal BalanceOriginal { get; private set; }
        [Display(ResourceType = typeof(Resources), Name = "DisplayNameBankAccountNumber")]
        public string BankAccountNumber { get; }
        /// <summary>
        /// A booking that exists but is marked deleted counts as not booked.
        /// </summary>
        public bool Booked => _booking != null && !_booking.IsDeleted;
        [JsonIgnore]
        public BankMovementBooking Booking
        {
            get => _booking;
            set
            {
                // Null is rejected, and so is a booking whose BankMovement is a different
                // movement. A booking built for this movement can still replace an earlier one.
                Condition.ArgumentIsNotNull(value, nameof(value));
                Condition.ArgumentIs<BankMovementBooking>(value, v => v.BankMovement == this, nameof(value),
                    "Die Buchung wurde für diese Bankbewegung bereits festgelegt");
                _booking = value;
            }
        }
        /// <summary>
        /// Null when no booking is attached, but it still returns the circle id of a deleted
        /// booking, unlike Booked.
        /// </summary>
        [JsonIgnore]
        public int? CircleId => _booking?.IdAccountingCircle;
        [Display(ResourceType = typeof(Resources), Name = "DisplayNameCorrespondentBankAccountNumber")]
        public string CorrespondentBankAccountNumber { get; }
        [Display(ResourceType = typeof(Resources), Name = "DisplayNameCorrespondentName")]
        public string CorrespondentName { get; }
        [Display(ResourceType = typeof(Resources), Name = "DisplayNameCorrespondentBankCodeNumber")]
        public string CorrespondentSortCode { get; }
        public string Creditor { get; }
        [Display(ResourceType = typeof(Resources), Name = "DisplayNameCurrency")]
        public string Currency { get; }
        public string EndToEndId { get; }
        [Display(ResourceType = typeof(Resources), Name = "DisplayNameEntryDate")]
        [DisplayFormat(DataFormatString = "d")]
        public DateTime EntryDate { get; }
        public string Mandate { get; }
        /// <summary>
        /// Balance minus Amount. For example, Balance 500 and Amount -20 give 520 before the
        /// movement.
        /// </summary>
        public decimal PreBalance
        {
            get => this.Balance - this.Amount;
        }
        /// <summary>
        /// Same subtraction, but against the first recorded balance, so it stays stable when
        /// Balance is later changed.
        /// </summary>
        public decimal PreBalanceOriginal
        {
            get => this.BalanceOriginal - this.Amount;
        }
        [Display(ResourceType = typeof(Resources), Name = "DisplayNamePrimaNotaNumber")]
        public string PrimaNotaNumber { get; }
        [Display(ResourceType = typeof(Resources), Name = "DisplayNamePurpose")]
        public string Purpose { get; }
        public string[] PurposeLines { get; }
        [Display(ResourceType = typeof(Resources), Name = "DisplayNameSortCode")]
        public string SortCode { get; }
        [Display(ResourceType = typeof(Resources), Name = "DisplayNameTransactionType")]
        public string TransactionType { get; }
        [Display(ResourceType = typeof(Resources), Name = "DisplayNameValueDate")]
        [DisplayFormat(DataFormatString = "d")]
        public DateTime ValueDate { get; }


        /// <summary>
        /// Accepts 1 to 10 characters, all digits. Except yields each character not in the digit
        /// set, so "00123" passes while "12a" and "12345678901" fail.
        /// </summary>
        public static bool IsValidBankAccountNumber(string bankAccountNumber)
        {
            return !string.IsNullOrEmpty(bankAccountNumber) && bankAccountNumber.Length <= 10 && !bankAccountNumber.Except("0123456789").Any();
        }
        /// <summary>
        /// Replaces CRLF in Purpose with spaces so a multi-line purpose stays on one line.
        /// </summary>
        public override string ToString()
        {
            return EntryDate.ToShortDateString() + " " + Amount.ToString() + " " + Purpose.Replace("\r\n", " ") + " " + Balance.ToString();
        }
    }
}
