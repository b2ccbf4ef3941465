/*
 * Carries license holder, serial number, token and MAC values as plain properties.
 */
namespace SolmeRen.Core
{
    public class LoginModel
    {
        public string licensedTo { get; set; }
        public string serialNumber { get; set; }
        public string Token { get; set; }
        public string Mac { get; set; }
	}
}
