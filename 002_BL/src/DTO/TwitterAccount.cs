/*
 * Stores a Twitter account id, name and token pair. Only AccountName is limited, cut to 50
 * characters to match its attribute; the tokens are stored as given.
 */
using System.Runtime.InteropServices;
using Cylerio.CommonLibrary.Extensions;


namespace DTO
{
    [ComVisible(false)]
    public class TwitterAccount
    {
        private string _accountName;


        public int Id { get; set; }


        [MaxLength(50)]
        public string AccountName
        {
            get { return _accountName; }
            set { _accountName = value.CutOff(50); }
        }

        public string AccessToken { get; set; }

        public string AccessTokenSecret { get; set; }

    }
}
