/*
 * Records one transfer for either of two banking channels, fixed at construction. The DTA
 * constructor needs non-blank file information and a hash, plus an account for which IsDta is
 * true. The FinTS constructor needs a non-null contact and an account for which IsFinTs is true.
 * In both, a null account fails the check. A FinTS protocol keeps empty strings for
 * FileInformation and Hash, and a DTA protocol has no BankingContact.
 */
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Payment.Lib
{
	public class TransferProtocol : UserCreatedObject
	{
		public TransferProtocol(string transferInformation, string fileInformation, string hash, BankingAccount bankingAccount)
		{
			Condition.ArgumentIs(transferInformation, ti=>!string.IsNullOrWhiteSpace(ti));
			Condition.ArgumentIs(fileInformation, fi=>!string.IsNullOrWhiteSpace(fi));
			Condition.ArgumentIs(hash, h=>!string.IsNullOrWhiteSpace(h));
			Condition.ArgumentIs(bankingAccount, ba=>ba?.IsDta() ?? false);

			TransferInformation = transferInformation;
			Hash = hash;
			FileInformation = fileInformation;
			BankingAccount = bankingAccount;
			BankingType = BankingType.Dta;
		}

		public TransferProtocol(string transferInformation, BankingAccount bankingAccount, BankingContactFinTs bankingContactFinTs)
		{
			Condition.ArgumentIs(transferInformation, ti=>!string.IsNullOrWhiteSpace(ti));
			Condition.ArgumentIs(bankingAccount, ba=>ba?.IsFinTs() ?? false);
			Condition.ArgumentIsNotNull(bankingContactFinTs, nameof(bankingContactFinTs));

			TransferInformation = transferInformation;
			BankingAccount = bankingAccount;
			BankingContact = bankingContactFinTs;
			BankingType = BankingType.FinTs;

		}

		public BankingAccount BankingAccount { get; }
		/// <summary>
		/// Null for a DTA protocol, because only the FinTS constructor assigns it.
		/// </summary>
		public IBankingContact BankingContact { get; }
		public BankingType BankingType { get; }
		public string FileInformation { get; } = string.Empty;
		public string Hash { get; } = string.Empty;
		public string TransferInformation { get; }
	}
}
