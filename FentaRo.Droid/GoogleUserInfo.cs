namespace FentaRo.Droid
{
	/// <summary>
	/// The Google user info answer (oauth2/v1/userinfo), as SocialActivity reads it.
	/// </summary>
	public class GoogleUserInfo
	{
		public string id { get; set; }
		public string email { get; set; }
		public string given_name { get; set; }
		public string family_name { get; set; }
		public string gender { get; set; }
	}
}
