/*
 * Holds credentials whose setters turn null into an empty string and pass it through WithMaxLength
 * with the same limit as the MaxLength attribute: 50 for UserId and 256 for PassWord.
 */
using System.Runtime.InteropServices;
using Cylerio.CommonLibrary.Extensions;

namespace DTO
{
    [ComVisible(false)]
    public class Authentication
    {
        private bool _authenticationEnabled;

        private string _userId;

        private string _passWord;

        /// <summary>
        /// Unlike the two strings, this flag is stored exactly as given.
        /// </summary>
        public bool AuthenticationEnabled
        {
            get { return _authenticationEnabled; }
            set
            {
                _authenticationEnabled = value;
            }
        }

        [MaxLength(50)]
        public string UserId
        {
            get { return _userId; }
            set { _userId = (value ?? "").WithMaxLength(50); }
        }

        [MaxLength(256)]
        public string PassWord
        {
            get { return _passWord; }
            set { _passWord = (value ?? "").WithMaxLength(256); }
        }
    }
}
