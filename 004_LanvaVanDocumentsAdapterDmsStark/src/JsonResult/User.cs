/*
 * Describes one entry of the user array in a login reply, grouping the nested DocuSign, Login,
 * Password and Signature objects; every property binds by name, ignoring case.
 */
namespace LanvaVan.Documents.AdapterDmsStarke.JsonResult
{
	public class User
	{
		public string DeviceId { get; set; }
		public DocuSign DocuSign { get; set; }
		/// <summary>
		/// Deserialized as a string array, so it can hold several addresses and stays null when the
		/// key is absent.
		/// </summary>
		public string[] Email { get; set; }
		public bool HasImage { get; set; }
		public int LanguageId { get; set; }
		public bool LocalProfile { get; set; }
		public Login Login { get; set; }
		public string LoginId { get; set; }
		public Password Password { get; set; }
		public string SessionId { get; set; }
		public Signature Signature { get; set; }
		public string Department { get; set; }
		public string Description { get; set; }
		public string Firstname { get; set; }
		public int Id { get; set; }
		public string Name { get; set; }
		public string Surname { get; set; }
	}
}
