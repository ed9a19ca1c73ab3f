/*
 * Generic base for a banking contact holding a history of typed data entries. The non-generic
 * members of IBankingContact cast to TData and throw InvalidCastException for a mismatched data
 * type.
 */
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Payment.Lib
{
	public abstract class BankingContact<TData> : UserDeletableObject<TData>, IBankingContact
		where TData : BankingContactData
	{
		protected BankingContact(Base.Lib.IMandatoryClient mandatoryClient)
		{
			MandatoryClient = mandatoryClient;
		}

		public Base.Lib.IMandatoryClient MandatoryClient { get; }

		public BankingContactData Current => (BankingContactData)GetLast();

		public void Add(BankingContactData data) => base.Add((TData)(object)data);

		public bool Contains(BankingContactData data) => base.Contains((TData)(object)data);
	}
}
