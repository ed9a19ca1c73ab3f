/*
 * Pairs an open-item account with a SimpleBalance, rejecting null for either, and exposes both
 * through read-only properties.
 */
using LanvaVan.Base.Lib;
using LanvaVan.MelnoFen.Lib;
namespace LanvaVan.Payment.Lib
{
	public class MandateCompletionSupporter
	{
		public MandateCompletionSupporter(IOpenItemAccount openItem, SimpleBalance balance)
		{
			Condition.ArgumentIsNotNull(openItem, nameof(openItem));
			Condition.ArgumentIsNotNull(balance, nameof(balance));

			_openItem = openItem;
			_balance = balance;
		}

		public IOpenItemAccount OpenItem
		{
			get { return _openItem; }
		}

		public SimpleBalance Balance
		{
			get { return _balance; }
		}

		/// <summary>
		/// Both fields are set only in the constructor, so neither is ever null after construction.
		/// </summary>
		readonly IOpenItemAccount _openItem;
		readonly SimpleBalance _balance;
	}
}
