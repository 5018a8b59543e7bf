namespace Cylerio.ASE.DataModel.Emails
{
    /// <summary>
    /// An e-mail address of a group.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Email : Contact
    {
        /// <summary>
        /// uniqueIdentifier is last and optional, so callers without one get null; every other
        /// value goes to Contact.
        /// </summary>
        public Email(int id, double? latitude, double? longitude, double? radius, string description, string countryCode, string languageCode,
                     int groupId, int? userId, string emailAddress, string uniqueIdentifier = null)
            : base(id, latitude, longitude, radius, description, countryCode, languageCode, groupId, userId, uniqueIdentifier)
        {
            EmailAddress = emailAddress;
        }

        public string EmailAddress { get; set; }
    }
}
