namespace Cylerio.ASE.DataModel.Sms
{
    /// <summary>
    /// A phone number of a group that gets alerts by SMS.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Sms : Contact
    {
        public Sms(int id, double? latitude, double? longitude, double? radius, string description, string countryCode, string languageCode,
                   int groupId, int? userId, string phoneNumber, string uniqueIdentifier = null)
            : base(id, latitude, longitude, radius, description, countryCode, languageCode, groupId, userId, uniqueIdentifier)
        {
            PhoneNumber = phoneNumber;
        }

        public string PhoneNumber { get; set; }
    }
}
