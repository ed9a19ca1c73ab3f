/*
 * Contract exposing a settable DisplayTags string.
 */
namespace LanvaVan.MelnoFen.Lib.Interfaces
{
	public interface IControlDisplayTags
	{
        string DisplayTags { get; set; }
	}
}
