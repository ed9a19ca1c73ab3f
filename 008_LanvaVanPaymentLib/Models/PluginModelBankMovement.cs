/*
 * Maps bank movements and their bookings between table rows and objects. Movements store their
 * purpose lines as one newline-joined memo and keep both balances in separate columns. Bookings
 * read their movement by id and, once loaded or inserted, set themselves as that movement's
 * Booking. In each class, the constructor's column list and the array from ObjectToInsertParams
 * follow the same order, column for column.
 */
using System;
using LanvaVan.Base.Lib;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Payment.Lib
{
    /// <summary> Die Bankbewegungen in der Reihenfolge ihrer Speicherung, mit Saldo und ursprünglichem Saldo. </summary>
    public class PluginModelBankMovement : PluginModelRecord<BankMovement>
    {
        public PluginModelBankMovement()
            : base("bank_movement", "account:id", "sort_code:text", "bank_account_number:text", "correspondent_sort_code:text", "correspondent_bank_account_number:text",
                   "correspondent_name:text", "prima_nota_number:text", "transaction_type:text", "amount:amount", "currency:text", "entry_date:date", "value_date:date",
                   "end_to_end_id:text", "mandate:text", "creditor:text", "purpose_lines:memo", "balance:amount", "balance_original:amount")
        {
        }

        protected override BankMovement RowToObject()
        {
            // An empty memo becomes no lines, because Split on "" would give one empty line. A
            // movement without purpose lines is therefore joined to "" and read back as an empty
            // array.
            var purpose = Text("purpose_lines");
            var movement = new BankMovement(Read<IMainAccount>("account"), Text("sort_code"), Text("bank_account_number"), Text("correspondent_sort_code"),
                                            Text("correspondent_bank_account_number"), Text("correspondent_name"), Text("prima_nota_number"), Text("transaction_type"),
                                            ReadDecimal(Reader.GetOrdinal("amount")), Text("currency"), ReadDateTime(Reader.GetOrdinal("entry_date")),
                                            ReadDateTime(Reader.GetOrdinal("value_date")), Text("end_to_end_id"), Text("mandate"), Text("creditor"),
                                            purpose.Length == 0 ? new string[0] : purpose.Split('\n'));
            // Der ursprüngliche Saldo ist der erste gesetzte, daher zuerst.
            movement.Balance = ReadDecimal(Reader.GetOrdinal("balance_original"));
            movement.Balance = ReadDecimal(Reader.GetOrdinal("balance"));
            return movement;
        }

        /// <summary>
        /// Purpose lines are joined with "\n" here and split on '\n' in RowToObject, so a line that
        /// itself contains a newline comes back as two lines.
        /// </summary>
        protected override object[] ObjectToInsertParams(BankMovement movement) =>
            new object[]
            {
                movement.Account, movement.SortCode, movement.BankAccountNumber, movement.CorrespondentSortCode, movement.CorrespondentBankAccountNumber,
                movement.CorrespondentName, movement.PrimaNotaNumber, movement.TransactionType, movement.Amount, movement.Currency, movement.EntryDate, movement.ValueDate,
                movement.EndToEndId, movement.Mandate, movement.Creditor, string.Join("\n", movement.PurposeLines), movement.Balance, movement.BalanceOriginal
            };

        /// <summary>
        /// Looks up the column's ordinal by name on every read.
        /// </summary>
        private string Text(string column) => ReadString(Reader.GetOrdinal(column));
    }

    /// <summary> Die Verbuchungen der Bankbewegungen; jede wird ihrer Bankbewegung zugewiesen. </summary>
    public class PluginModelBankMovementBooking : PluginModelStored<BankMovementBooking>
    {
        /// <summary>
        /// The second argument is null where PluginModelBankingAccount passes its banking_type
        /// condition.
        /// </summary>
        public PluginModelBankMovementBooking()
            : base("bank_movement_booking", null, "bank_movement:id", "id_accounting_circle:id")
        {
        }

        protected override BankMovementBooking RowToObject() =>
            new BankMovementBooking(Read<BankMovement>("bank_movement"), ReadInt(Reader.GetOrdinal("id_accounting_circle")));

        protected override object[] ObjectToInsertParams(BankMovementBooking booking) => new object[] { booking.BankMovement, booking.IdAccountingCircle };

        /// <summary>
        /// Loading and inserting both link the booking to its movement, so Booking is set either
        /// way.
        /// </summary>
        protected override void AfterSelect(BankMovementBooking booking) => booking.BankMovement.Booking = booking;

        protected override void AfterInsert(BankMovementBooking booking) => booking.BankMovement.Booking = booking;
    }
}
