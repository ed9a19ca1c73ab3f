/*
 * Holds password policy flags and a nested TwoFactor object, bound by name.
 */
namespace LanvaVan.Documents.AdapterDmsStarke.JsonResult
{
	public class Policy
	{
		public bool Active { get; set; }
		public bool NeedSpecialChars { get; set; }
		public TwoFactor TwoFactor { get; set; }
	}
}
