/*
 * Carries a required, non-null array of bank movements, plus account information text and a
 * mismatch flag that callers can set.
 */
namespace LanvaVan.Payment.Lib
{
	public class ProcessSepaCamtStatementResult
	{
		public ProcessSepaCamtStatementResult(BankMovement[] bankMovements)
		{
			MelnoFen.Lib.Condition.ArgumentIsNotNull(bankMovements, nameof(bankMovements));

			BankMovements = bankMovements;
		}

		public string AccountInformation { get; set; }
		public BankMovement[] BankMovements { get; }
		public bool BankAccountMissmatchError { get; set; }

	}
}
