using SolmeRen.Core.Tools;

namespace SolmeRen.Core
{
    public class UserInfoModel
    {
        private string _token;
        private BnHelper _h;
        public string licensedTo { get; set; }
        public string serialNumber { get; set; }
        public string signature { get; set; }
        public string Mac { get; set; }
        public string FirstRunDateTime { get; set; }

        public string Token
        {
            get { return _token; }
            set { _token = value; }
        }

        /// <summary>
        /// Created on first use and reused afterwards.
        /// </summary>
        private BnHelper H
        {
            get { return _h ?? (_h = new BnHelper()); }
        }

        /// <summary>
        /// Gets a valid value indicating if this instance is valid.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </value>
        public bool IsValid
        {
            get
            {
                // compare name + serial + token with the decrypted signature
				string tmp;
                // A null or empty Token fails validation outright, whatever the signature holds.
                if (!string.IsNullOrEmpty(Token))
                {
					// The fields are joined with no separator, so "A", "12" and "t" give "A12t".
					tmp = string.Format("{0}{1}{2}", licensedTo, serialNumber, Token);
                    return Cryptography.Decrypt(signature).Equals(tmp);
                }

                return false;
            }
        }

        public bool IsInvalid
        {
            get { return !IsValid; }
        }
    }
}
