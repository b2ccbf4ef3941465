using System.Security;

namespace SolmeRen.BCL.Word
{
	/// <summary>
	/// Plain public fields with no validation, so both password forms may be set at once.
	/// </summary>
	public class PDF2WordLoaderSettings
	{
		public bool UseLoader;

		public bool AutoStartLoader;

		public string UserName;

		/// <seealso cref="SolmeRen.BCL.Word.PDF2WordLoaderSettings.Password"/>
		public SecureString SecurePassword;

		public string Password;

		/// <summary>
		/// Creates a new instance with all fields setup to the default values.
		/// </summary>
		public PDF2WordLoaderSettings()
		{
			this.UseLoader = false;
			// This defaults to true, unlike UseLoader.
			this.AutoStartLoader = true;
			this.UserName = null;
			this.SecurePassword = null;
			Password = null;
		}
	}
}
