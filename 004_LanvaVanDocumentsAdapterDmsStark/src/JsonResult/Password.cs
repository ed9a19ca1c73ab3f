/*
 * Groups password flags with a nested Policy, bound by property name ignoring case.
 */
namespace LanvaVan.Documents.AdapterDmsStarke.JsonResult
{
	public class Password
	{
		public bool CanChange { get; set; }
		public bool MustChange { get; set; }
		public Policy Policy { get; set; }
		public bool TwoFactor { get; set; }
	}
}
