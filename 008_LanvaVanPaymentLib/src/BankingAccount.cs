/*
 * Abstract base for a bank account attached to a main ledger account. Name, number and description
 * are read through from that account, while the bank details (IBAN, BIC, owner and so on) come
 * from the DTA or FinTS subclass. Create is the factory that picks the subclass from a BankingType
 * and a serialized data string. ToData is the reverse step each subclass must implement, so the
 * same string can be stored and later fed back into Create.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LanvaVan.Payment.Lib
{
	using Base = LanvaVan.Base.Lib;
	using MelnoFen = LanvaVan.MelnoFen.Lib;

	public abstract class BankingAccount : MelnoFen.UserDeletableObject, MelnoFen.INumberNameDescriptionObject, MelnoFen.IDefaultObject
	{
		/// <summary>
		/// Account must not be null; the same account is also handed to the base constructor.
		/// </summary>
		protected BankingAccount(Base.IMainAccount account, bool persistent, bool isDefault) : base(account)
		{
			MelnoFen.Condition.ArgumentIsNotNull(account, nameof(account));

			Account = account;
			PersistentBooking = persistent;
			IsDefault = isDefault;
		}

		[Display(ResourceType = typeof(Properties.Resources), Name = nameof(Properties.Resources.DisplayNameAccount))]
		public Base.IMainAccount Account { get; }

		public IBankingContact Contact { get; protected set; }

		public string Description => Account.Description;

		public bool IsDefault { get; }

		public string Name => Account.Name;

		public string Number => Account.Number;

		[Display(ResourceType = typeof(Properties.Resources), Name = nameof(Properties.Resources.DisplayNamePersistentBooking))]
		public bool PersistentBooking { get; private set; }

		[Display(ResourceType = typeof(Properties.Resources), Name = nameof(Properties.Resources.DisplayNameAccountNumber))]
		public abstract string AccountNumber { get; }

		[Display(ResourceType = typeof(Properties.Resources), Name = nameof(Properties.Resources.DisplayNameBank))]
		public abstract string Bank { get; }

		[Display(ResourceType = typeof(Properties.Resources), Name = nameof(Properties.Resources.DisplayNameBankCodeNumber))]
		public abstract string BankCodeNumber { get; }

		[Display(ResourceType = typeof(Properties.Resources), Name = nameof(Properties.Resources.DisplayNameBic))]
		public abstract string Bic { get; }

		[Display(ResourceType = typeof(Properties.Resources), Name = nameof(Properties.Resources.DisplayNameIban))]
		public abstract string Iban { get; }

		public abstract bool IsUsable { get; }

		[Display(ResourceType = typeof(Properties.Resources), Name = nameof(Properties.Resources.DisplayNameOwner))]
		public abstract string Owner { get; }

		/// <summary>
		/// Contact is ignored for DTA. For FinTS it is cast to BankingContactFinTs, so a contact of
		/// another type throws InvalidCastException. Any other type throws NotImplementedException
		/// carrying the type name.
		/// </summary>
		public static BankingAccount Create(BankingType type, Base.IMainAccount account, bool persistent, bool isDefault, IBankingContact contact, string data)
		{
			if (type.IsDta())
			{
				return new BankingAccountDta(account, persistent, isDefault, data);
			}
			if (type.IsFinTs())
			{
				return new BankingAccountFinTs(account, persistent, isDefault, (BankingContactFinTs)contact, data);
			}

			throw new NotImplementedException(type.ToString());
		}

		public bool IsDta() => this is BankingAccountDta;

		public bool IsFinTs() => this is BankingAccountFinTs;

		/// <summary>
		/// With an IBAN the text is the account's RPIC text plus " - " and the IBAN. Otherwise it
		/// falls back to Number (the main account's number) and BankCodeNumber.
		/// </summary>
		public override string ToString()
		{
			string text = Account.ToStringRpic();

			if (!string.IsNullOrWhiteSpace(Iban))
			{
				text += " - " + Iban;
			}
			else
			{
				text += " - " + Number + " " + BankCodeNumber;
			}

			return text;
		}

		public abstract string ToData();
	}
}
