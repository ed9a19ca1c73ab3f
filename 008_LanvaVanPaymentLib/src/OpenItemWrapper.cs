/*
 * Holds an open-item account that must not be null and that only this class can reassign.
 */
using LanvaVan.Base.Lib;
using LanvaVan.MelnoFen.Lib;
namespace LanvaVan.Payment.Lib
{
	public class OpenItemWrapper
	{
		public OpenItemWrapper(IOpenItemAccount openItem)
		{
			Condition.ArgumentIsNotNull(openItem, nameof(openItem));

			OpenItem = openItem;
		}

		public IOpenItemAccount OpenItem { get; private set; }
	}
}
