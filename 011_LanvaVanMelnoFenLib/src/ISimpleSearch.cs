/*
 * Contract with one Search method taking text and returning a bool.
 */
namespace LanvaVan.MelnoFen.Lib
{
	public interface ISimpleSearch
	{
        bool Search(string text);
	}
}
