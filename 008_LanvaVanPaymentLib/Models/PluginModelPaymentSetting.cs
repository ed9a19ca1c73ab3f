/*
 * Maps payment settings and transfer protocols between database rows and objects. Each class names
 * its table and typed columns in the base constructor, rebuilds an object from the current row in
 * RowToObject and returns the insert values in ObjectToInsertParams in the same order as that
 * column list.
 */
using LanvaVan.Base.Lib;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Payment.Lib
{
    /// <summary> Die Einstellungen des Zahlungsverkehrs je Mandant. </summary>
    public class PluginModelPaymentSetting : PluginModelStored<PaymentSetting>
    {
        public PluginModelPaymentSetting()
            : base("payment_setting", null, "mandatory_client:id", "difference:id", "payment:id", "tax_office:id", "creditor_id:text", "mandates:id", "four_eyes_principle:text",
                   "dialog_instruction_after_booking:text", "dialog_payout_after_booking:text", "template_payout_receipt:text", "dialog_acceptance_after_booking:text",
                   "template_acceptance_receipt:text")
        {
        }

        /// <summary>
        /// The flags live in text columns and come back through bool.Parse, which accepts only true
        /// or false in any letter case; any other text there throws a FormatException while
        /// loading.
        /// </summary>
        protected override PaymentSetting RowToObject() =>
            new PaymentSetting(Read<IMandatoryClient>("mandatory_client"), Read<IMainAccount>("difference"), Read<IMainAccount>("payment"), Read<IMainAccount>("tax_office"),
                               Text("creditor_id"), Read<IInternalAccountType>("mandates"), bool.Parse(Text("four_eyes_principle")), bool.Parse(Text("dialog_instruction_after_booking")),
                               bool.Parse(Text("dialog_payout_after_booking")), Text("template_payout_receipt"), bool.Parse(Text("dialog_acceptance_after_booking")),
                               Text("template_acceptance_receipt"));

        /// <summary>
        /// Twelve values, one for each column after the table name and in the constructor's order;
        /// the flags are passed as bool values.
        /// </summary>
        protected override object[] ObjectToInsertParams(PaymentSetting setting) =>
            new object[]
            {
                setting.MandatoryClient, setting.Difference, setting.Payment, setting.TaxOffice, setting.CreditorId, setting.Mandates, setting.FourEyesPrinciple,
                setting.DialogInstructionAfterBooking, setting.DialogPayoutAfterBooking, setting.TemplatePayoutReceipt, setting.DialogAcceptanceAfterBooking,
                setting.TemplateAcceptanceReceipt
            };
    }

    /// <summary> Die Übertragungsprotokolle: eines Dateiaustauschs (DTA) mit Datei und Prüfsumme oder eines FinTS-Dialogs mit dem Bankkontakt. </summary>
    public class PluginModelTransferProtocol : PluginModelRecord<TransferProtocol>
    {
        public PluginModelTransferProtocol()
            : base("transfer_protocol", "banking_type:text", "banking_account:id", "banking_contact:id", "transfer_information:memo", "file_information:text", "hash:text")
        {
        }

        protected override TransferProtocol RowToObject()
        {
            // Information and account are read first because both kinds of protocol need them.
            var information = ReadString(Reader.GetOrdinal("transfer_information"));
            var account = Read<BankingAccount>("banking_account");
            // The stored type picks the constructor. DTA rows use file_information and hash and
            // ignore banking_contact, while every other type uses the banking contact and ignores
            // the file columns.
            return ReadEnum<BankingType>(Reader.GetOrdinal("banking_type")) == BankingType.Dta
                ? new TransferProtocol(information, ReadString(Reader.GetOrdinal("file_information")), ReadString(Reader.GetOrdinal("hash")), account)
                : new TransferProtocol(information, account, Read<BankingContactFinTs>("banking_contact"));
        }

        /// <summary>
        /// The type is written as its enum name, which ReadEnum in RowToObject turns back into the
        /// enum.
        /// </summary>
        protected override object[] ObjectToInsertParams(TransferProtocol protocol) =>
            new object[] { protocol.BankingType.ToString(), protocol.BankingAccount, protocol.BankingContact, protocol.TransferInformation, protocol.FileInformation, protocol.Hash };
    }
}
