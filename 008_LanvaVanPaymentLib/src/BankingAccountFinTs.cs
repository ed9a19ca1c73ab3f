/*
 * FinTS bank account that stores only account number, account type class and currency. All other
 * bank details are looked up from the accounts its FinTS banking contact reports as supported.
 * Each detail getter re-runs that lookup, so a contact swapped in by SetIntermediateBankingContact
 * is reflected on the next read.
 */
using System;
using Subsembly.FinTS;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using LanvaVan.MelnoFen.Lib;
using Properties = LanvaVan.Payment.Lib.Properties.Resources;

namespace LanvaVan.Payment.Lib
{
	using Base = LanvaVan.Base.Lib;
	using MelnoFen = LanvaVan.MelnoFen.Lib;

	public sealed class BankingAccountFinTs : BankingAccount
	{
		private BankingContactFinTs _contact;
		/// <summary>
		/// Placeholder used until a lookup finds a match; the lookup keeps the previous value
		/// whenever nothing matches.
		/// </summary>
		private BankContactFinTs _bankContactFinTs = new(new Connectors.Lib.BankContact(), default(FinAcctTypeClass), "EUR");

		public BankingAccountFinTs(Base.IMainAccount account, bool persistent, bool isDefault, BankingContactFinTs contact, string data) : base(account, persistent, isDefault)
		{
			MelnoFen.Condition.ArgumentIsNotNull(contact, nameof(contact));

			Contact = contact;
			string[] content = data.Split(';');
			AccountNumber = content[0];

			if (content.Length > 1)
			{
				// TryParse also accepts numeric text, so IsDefined rejects numbers that name no
				// member: for example "999" falls back to the default type class. Matching of
				// names is case-insensitive.
				if (Enum.TryParse(content[1], true, out FinAcctTypeClass type) && Enum.IsDefined(typeof(FinAcctTypeClass), type))
				{
					FinAccountTypeClass = type;
				}
				else
				{
					FinAccountTypeClass = default(FinAcctTypeClass);
				}
			}
			else
			{
				FinAccountTypeClass = default(FinAcctTypeClass);
			}
			
			Currency = content.Length > 2 ? content[2] : "EUR";

			_contact = contact;
			SetBankContact();
		}

		public override string AccountNumber { get; }

		public override string Bank
		{
			get
			{
				SetBankContact();
				return _bankContactFinTs.Bank;
			}
		}

		public string FinContactName => _contact.FinContact.ContactName;

		public string Currency { get; }

		public FinAcctTypeClass FinAccountTypeClass { get; }

		public override string BankCodeNumber
		{
			get
			{
				SetBankContact();
				return _bankContactFinTs.BankCodeNumber;
			}
		}

		public override string Bic {
			get
			{
				SetBankContact();
				return _bankContactFinTs.Bic;
			}
		}

		public override string Iban
		{
			get
			{
				SetBankContact();
				return _bankContactFinTs.Iban;
			}
		}

		/// <summary>
		/// Needs a non-blank account number that appears among the contact's supported accounts.
		/// </summary>
		public override bool IsUsable => !string.IsNullOrWhiteSpace(AccountNumber) && _contact.GetSupportedAccounts().Any(a => a.Number == AccountNumber);

		public override string Owner {
			get
			{
				SetBankContact();
				return _bankContactFinTs.Owner;
			}
		}

		public void SetIntermediateBankingContact(BankingContactFinTs bankingContact)
		{
			MelnoFen.Condition.ArgumentIsNotNull(bankingContact, nameof(bankingContact));

			Contact = bankingContact;
			_contact = bankingContact;
			SetBankContact();
		}

		public override string ToData() => new[]
		{
			AccountNumber,
			FinAccountTypeClass.ToString("G"),
			Currency

		}.Concat(";");

		public override string ToString() => Contact?.ToString() + " " + AccountNumber;

		/// <summary>
		/// Matches on the full ToData string, so account number, type class and currency must all
		/// agree. SingleOrDefault throws if two supported accounts match, and a null account list
		/// keeps the current value.
		/// </summary>
		private void SetBankContact() => _bankContactFinTs = _contact.GetSupportedAccounts()?.SingleOrDefault(a => a.ToData() == ToData()) ?? _bankContactFinTs;
	}
}
