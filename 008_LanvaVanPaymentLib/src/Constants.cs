/*
 * Collects the fixed keys of the payment module: access right paths, grid column names, history
 * and menu paths, rank names, source ids, sub paths, tags, SEPA data format versions, values for
 * adjusting bank movements, a length limit, the end-to-end id marker and a setting key. All except
 * TagMoneyAccount are compile-time constants. Their values are therefore copied into every
 * assembly that uses them, and a changed value takes effect there only after that assembly is
 * rebuilt.
 */
using LanvaVan.Payment.Lib.Properties;

namespace LanvaVan.Payment.Lib
{
	public static class Constants
	{
        /// <summary>
        /// Access keys form a slash-separated tree. For example,
        /// "payment/bankmovement_allocation/book" lies below "payment/bankmovement_allocation".
        /// Because of the prefixes 0_ to 4_, those keys sort in that order as plain strings.
        /// </summary>
        public const string ACCESS_BASE = "payment";
		public const string ACCESS_ALLOCATE = "payment/2_allocate";
		public const string ACCESS_ACCEPT = "payment/3_accept";
		public const string ACCESS_EXECUTE = "payment/4_execute";
        public const string ACCESS_ALLOCATE_BANKMOVEMENTS = "payment/bankmovement_allocation";
        public const string ACCESS_BOOK_BANKMOVEMENTS = "payment/bankmovement_allocation/book";
        public const string ACCESS_CHANGE_SETTINGS = "payment/bankmovement_allocation/change_settings";
        public const string ACCESS_CREATE_BANK_CONTACT = "payment/bankcontact_create";
        public const string ACCESS_DELETE_BANK_CONTACT = "payment/bankcontact_delete";
        public const string ACCESS_EDIT = "payment/1_edit";
        public const string ACCESS_EDIT_BANK_CONTACT = "payment/bankcontact_edit";
		public const string ACCESS_EDIT_BANK_CONTACT_LINKS = "payment/bankcontact_edit_accountlinks";
        public const string ACCESS_EXPORT_SEPA_XML = "payment/export_sepa_xml";
        public const string ACCESS_LAUNCH_AFTER_BOOKING = "payment/2_allocate/launch_after_booking";
        public const string ACCESS_PRINT_DTA_DOCUMENT = "payment/print-begleitzettel";
        /// <summary>
        /// The report keys start with "report" instead of "payment", so they lie outside the
        /// payment tree.
        /// </summary>
        public const string ACCESS_REPORT_BANK_ACCOUNT = "report/bankaccount_statement";
        public const string ACCESS_REPORT_BANK_ACCOUNT_EXECUTE = "report/bankaccount_statement/execute";
        public const string ACCESS_REPORT_BANK_ACCOUNT_PRINT = "report/bankaccount_statement/print";
		public const string ACCESS_SOLVENCY_PREVIEW = "payment/solvency_preview";
        public const string ACCESS_SYNC_BANK_CONTACT = "payment/bankaccount_sync";
        public const string ACCESS_MANAGE_PAYMENT_SETTINGS = "payment/0_manage_settings";
        public const string ACCESS_MANAGE_MANDATES = "payment/manage_mandates";
        public const string ACCESS_ADJUST_BALANCE_BANKING_ACCOUNT = "payment/adjust_balance_banking_account";

		/// <summary>
		/// Column names mostly repeat the constant name after a "Col" prefix, but not always.
		/// COLUMN_DATE is "ColPaymentDate", COLUMN_PAYING is "ColPaymentAmount", COLUMN_BANK_CLIENT
		/// is "ColBankMandatoryClient" and COLUMN_TRANSMISSION_NAME is "ColTransmissionNote", so
		/// search by value as well as by name.
		/// </summary>
		public const string COLUMN_ACCEPTED = "ColAccepted";
		public const string COLUMN_ACCOUNT_NAME = "ColAccountName";
		public const string COLUMN_ACCOUNT_NUMBER = "ColAccountNumber";
        public const string COLUMN_ACCOUNT_TYPE_NAME = "ColAccountTypeName";
        public const string COLUMN_ACCOUNT_TYPE_NUMBER = "ColAccountTypeNumber";
        public const string COLUMN_ALLOCATED = "ColAllocated";
        public const string COLUMN_AMOUNT = "ColAmount";
        public const string COLUMN_BALANCE = "ColBalance";
        public const string COLUMN_BANK_ACCOUNT = "ColBankAccount";
        public const string COLUMN_BANK_ACCOUNT_NUMBER = "ColBankAccountNumber";
        public const string COLUMN_BANK_CLIENT = "ColBankMandatoryClient";
		public const string COLUMN_CLEARING = "ColClearing";
		public const string COLUMN_CORRESPONDENT_BANK_ACCOUNT_NUMBER = "ColCorrespondentBankAccountNumber";
		public const string COLUMN_CORRESPONDENT_NAME = "ColCorrespondentName";
		public const string COLUMN_CORRESPONDENT_SORT_CODE = "ColCorrespondentSortCode";
		public const string COLUMN_CURRENCY = "ColCurrency";
		public const string COLUMN_DATE = "ColPaymentDate";
		public const string COLUMN_DISCOUNT_AMOUNT = "ColDiscountAmount";
		public const string COLUMN_DISCOUNT_PERCENT = "ColDiscountPercent";
		public const string COLUMN_ENDTOENDID = "ColEndToEndId";
		public const string COLUMN_ENTRY_DATE = "ColEntryDate";
		public const string COLUMN_MANDATE = "ColMandate";
        public const string COLUMN_MANDATE_NAME = "ColMandateName";
        public const string COLUMN_MANDATE_NUMBER = "ColMandateNumber";
        public const string COLUMN_OPEN_ITEM_NAME = "ColOpenItemName";
        public const string COLUMN_OPEN_ITEM_NUMBER = "ColOpenItemNumber";
        public const string COLUMN_PAYING = "ColPaymentAmount";
		public const string COLUMN_PRIMANOTA = "ColPrimaNota";
		public const string COLUMN_PURPOSE = "ColPurpose";
		public const string COLUMN_RATING = "ColRating";
		public const string COLUMN_REMAIN = "ColRemain";
		public const string COLUMN_SELECT = "ColSelect";
		public const string COLUMN_SIDE = "ColSide";
		public const string COLUMN_SORT_CODE = "ColSortCode";
		public const string COLUMN_SUBTOTAL = "ColSubtotal";
		public const string COLUMN_TIME_CREATION = "ColTimeCreation";
        public const string COLUMN_TRANSACTION_TYPE = "ColTransactionType";
        public const string COLUMN_TRANSMISSION_NAME = "ColTransmissionNote";
		public const string COLUMN_TRANSMISSION_TIMESTAMP = "ColTransmissionTimestamp";
		public const string COLUMN_TRANSMISSION_UID = "ColTransmissionUid";
		public const string COLUMN_USER_CREATION = "ColUserCreation";
		public const string COLUMN_VALUE_DATE = "ColValueDate";

		/// <summary>
		/// Each history path starts with a slash and names one entity.
		/// </summary>
		public const string HISTORY_BANKING_ACCOUNT = "/banking_account";
		public const string HISTORY_BANKING_CONTACT_FINTS = "/banking_contact_fints";
		public const string HISTORY_BANK_MOVEMENT = "/bank_movement";
		public const string HISTORY_INSTRUCTION = "/instruction";
        public const string HISTORY_PAYMENT_SETTING = "/payment_setting";
        
		/// <summary>
		/// Every menu path lies below MENU_BASE, "/e_payment".
		/// </summary>
		public const string MENU_ALLOCATE_BANK_MOVEMENTS = "/e_payment/bankmovement_allocation";
        public const string MENU_BASE = "/e_payment";
        public const string MENU_MANAGEMENT = "/e_payment/payment";
		public const string MENU_MANAGE_BANK_CONTACTS = "/e_payment/bankcontacts";
        public const string MENU_REPORT_BANK_ACCOUNT = "/e_payment/bankaccount_statement";

		/// <summary>
		/// Rank names are plain strings; every character, including separators and spaces, is part
		/// of the value that is matched.
		/// </summary>
		public const string RANK_CREATE_MANDATE = "payment-create_mandate";
		public const string RANK_DELETE_MANDATE = "payment_delete_mandate";
		public const string RANK_UNLOCK_MANDATE = "payment-unlock_mandate";
		public const string RANK_CREATE_MANDATE_ACCOUNT_TYPE = "payment-create_mandate_account_type";
		public const string RANK_COMPLETE_MANDATE = "payment-complete_mandate";
		public const string RANK_TRACKING_INSTRUCTION = "payment-instruction-i1_tracking";
		public const string RANK_DELETE_INSTRUCTION = "payment-instruction-i2_delete";
		public const string RANK_DELETE_MANDATE_ACCOUNT_TYPE = "payment-delete_mandate_account_type";
		public const string RANK_MANAGE_SOLVENCY = "payment-manage_solvency";
		public const string RANK_MANAGE_BOOKING = "payment-manage_booking";
		public const string RANK_SHOW_ACCOUNTING_CIRCLE_FOR_BANK_MOVEMENT = "payment-show_accounting_circle_for_bank_movement";
		public const string RANK_SHOW_BANKING_ACCOUNT = "payment-show_banking_account";
		public const string RANK_CHECK_ACCOUNTING_CIRCLES = "payment-check_accounting_circles";
		public const string RANK_UPDATE_BANK_ACCOUNT_OWNER = "payment-update_bank_account_owner";
		public const string RANK_SHOW_DOCUMENT = "payment-show -document";
		
		/// <summary>
		/// The Greek capital letter sigma as a one-character string.
		/// </summary>
		public const string SIGMA = "Σ";

		/// <summary>
		/// Each source kind has its own GUID string, written in uppercase with hyphens. Ordinary
		/// string equality against these values is case-sensitive.
		/// </summary>
		public const string SOURCE_ID_ALLOCATION = "75D33C6A-1AE7-41E0-960F-8C3E1876E774";
		public const string SOURCE_ID_BANK_MOVEMENT = "B319EBBE-3DCD-4C6A-A28E-EE6227B621D0";
		public const string SOURCE_ID_CASH_FLOW = "7D593660-3F41-427A-9E99-F971ED44D96A";
		public const string SOURCE_ID_INSTRUCTION = "78BB0F46-13EE-4A15-A598-6C14585EC7C7";
		public const string SOURCE_ID_TAX_OFFICE = "D454BD5A-BA16-4557-9194-FB60D9F1853F";

		/// <summary>
		/// SUB_CREATE_BANK_CONTACT lies below SUB_BASE.
		/// </summary>
		public const string SUB_BASE = "/new";
		public const string SUB_CREATE_BANK_CONTACT = "/new/create-bankcontact";

		/// <summary>
		/// Each tag key is the receipt type name followed by ".Tag".
		/// </summary>
		public const string TAG_PAYOUT_RECEIPT = "PayoutReceipt.Tag";
		public const string TAG_ACCEPTANCE_RECEIPT = "AcceptanceReceipt.Tag";

        /// <summary>
        /// SEPA_DATA_FORMAT_DEFAULT has the same value as SEPA_DATA_FORMAT_3_0, so the two must be
        /// changed together if version 3.0 should remain the default.
        /// </summary>
        public const string SEPA_DATA_FORMAT_2_9 = "2.9";
        public const string SEPA_DATA_FORMAT_3_0 = "3.0";
        public const string SEPA_DATA_FORMAT_3_1 = "3.1";
        public const string SEPA_DATA_FORMAT_3_3 = "3.3";
        public const string SEPA_DATA_FORMAT_DEFAULT = "3.0";

        /// <summary>
        /// A fixed end-to-end id and a fixed correspondent name, as the constant names state for
        /// adjusting bank movements.
        /// </summary>
        public const string ADJUSTING_BANK_MOVEMENT_END_TO_END_ID = "LANVAVAN-XXX-XXX";
        public const string ADJUSTING_BANK_MOVEMENT_CORRESPONDENT_NAME = "LanvaVan Zahlungsverkehr";

        public const int MAX_LENGTH_INSTRUCTION_TARGET_OWNER = 100;
        /// <summary>
        /// BankMovementComparer treats this marker and a blank end-to-end id as matching.
        /// </summary>
        public const string END_TO_END_ID_NOT_PROVIDED = "NOTPROVIDED";

        public const string SETTING_VOP_IMPLEMENTATION_SUBSEMBLY = "LanvaVan.Payment.Vop.Implemenation.Subsembly";

        /// <summary>
        /// This is static readonly because its value comes from the Resources class at run time,
        /// which a const cannot do. It is read once during type initialization, so a later culture
        /// change does not update it.
        /// </summary>
        public static readonly string TagMoneyAccount = Resources.TagMoneyAccount;
    }
}
