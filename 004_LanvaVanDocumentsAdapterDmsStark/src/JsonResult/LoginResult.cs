/*
 * Top-level login reply, with the status under response and the users under user.
 */
using Newtonsoft.Json;

namespace LanvaVan.Documents.AdapterDmsStarke.JsonResult
{
	public class LoginResult
	{
		[JsonProperty("response")]
		public Response Response { get; set; }
		[JsonProperty("user")]
		public User[] User { get; set; }
	}
}
