namespace dalvadex.Objects.Account
{
	/// <summary>
	/// The credentials sent, encrypted, to sign in.
	/// </summary>
	public class MyGALVOVELUser
	{
		public string UserName { get; set; }
		public string Password { get; set; }
		public bool StayActive { get; set; }
	}
}
