/*
 * DTA bank account whose bank details are held as plain strings. They are either passed one by one
 * or parsed from the semicolon-separated record that ToData writes. The fields are kept in one
 * fixed order, so the parsing constructor and ToData must stay in step.
 */
using LanvaVan.MelnoFen.Lib;
using System;
using System.ComponentModel.DataAnnotations;
using Properties = LanvaVan.Payment.Lib.Properties.Resources;

namespace LanvaVan.Payment.Lib
{
	using Base = LanvaVan.Base.Lib;
	using MelnoFen = LanvaVan.MelnoFen.Lib;

	public sealed class BankingAccountDta : BankingAccount
	{
		public BankingAccountDta(Base.IMainAccount account, bool persistent, bool isDefault, string name, string owner, string bankCodeNumber, string accountNumber, string bank, string iban, string bic) : base(account, persistent, isDefault)
		{
			BankContactName = name;
			Owner = owner;
			BankCodeNumber = bankCodeNumber;
			AccountNumber = accountNumber;
			Bank = bank;
			Iban = iban;
			Bic = bic;
		}

		public BankingAccountDta(Base.IMainAccount account, bool persistent, bool isDefault, string name, string owner, string bankCodeNumber, string accountNumber, string bank, string iban, string bic, string sepaDataFormat) : this(account, persistent, isDefault, name, owner, bankCodeNumber, accountNumber, bank, iban, bic)
		{
			SepaDataFormat = sepaDataFormat;
		}

		/// <summary>
		/// Fields are read by position in ToData's order, and fewer than seven fields makes the
		/// indexing throw. A record without the eighth field gets SEPA data format "3.0".
		/// </summary>
		public BankingAccountDta(Base.IMainAccount account, bool persistent, bool isDefault, string data) : base(account, persistent, isDefault)
		{
			string[] content = data.Split(';');
			BankContactName = content[0];
			Owner = content[1];
			BankCodeNumber = content[2];
			AccountNumber = content[3];
			Bank = content[4];
			Iban = content[5];
			Bic = content[6];
			SepaDataFormat = content.Length > 7 ? content[7] : "3.0";
		}

		public override string AccountNumber { get; }

		public override string Bank { get; }

		public override string BankCodeNumber { get; }

		public string BankContactName { get; }

		public override string Bic { get; }

		public override string Iban { get; }

		/// <summary>
		/// Usable only when both bank code number and account number are non-blank; IBAN and BIC
		/// are not checked.
		/// </summary>
		public override bool IsUsable => !string.IsNullOrWhiteSpace(BankCodeNumber) && !string.IsNullOrWhiteSpace(AccountNumber);

		/// <summary>
		/// Stays empty when built by the ten-argument constructor, so that value, not "3.0", is
		/// what ToData then writes.
		/// </summary>
		public string SepaDataFormat { get; } = string.Empty;

		public override string Owner { get; }

		public override string ToData() => new[]
		{
			BankContactName,
			Owner,
			BankCodeNumber,
			AccountNumber,
			Bank,
			Iban,
			Bic,
			SepaDataFormat
		}.Concat(";");
	}
}
