/*
 * Abstract base for one data entry of a banking contact, serializable by ToData.
 */
namespace LanvaVan.Payment.Lib
{
	public abstract class BankingContactData : MelnoFen.Lib.UserCreatedObject
	{
		protected BankingContactData(IBankingContact contact)
		{
			Contact = contact;
		}

		public IBankingContact Contact { get; private set; }

		public abstract string ToData();
	}
}
