/*
 * Two-factor settings inside Policy: a Forced flag and four integer parameters, bound by name.
 */
namespace LanvaVan.Documents.AdapterDmsStarke.JsonResult
{
	public class TwoFactor
	{
		public int Alg { get; set; }
		public int Days { get; set; }
		public int Digits { get; set; }
		public bool Forced { get; set; }
		public int Interval { get; set; }
	}
}
