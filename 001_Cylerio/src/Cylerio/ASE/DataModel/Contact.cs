using Cylerio.ASE.DataModel.DataObject;

namespace Cylerio.ASE.DataModel
{
    /// <summary>
    /// What e-mail and SMS contacts share: location, language, group and user.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class Contact : IdObject
    {
        /// <summary>
        /// Only derived classes construct it, and the id goes to IdObject. Latitude, longitude and
        /// radius may each be null on its own, so readers must not assume all three are set
        /// together.
        /// </summary>
        protected Contact(int id, double? latitude, double? longitude, double? radius, string description, string countryCode, string languageCode,
                          int groupId, int? userId, string uniqueIdentifier)
            : base(id)
        {
            Latitude = latitude;
            Longitude = longitude;
            Radius = radius;
            Description = description;
            CountryCode = countryCode;
            LanguageCode = languageCode;
            GroupId = groupId;
            UserId = userId;
            UniqueIdentifier = uniqueIdentifier;
        }

        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public double? Radius { get; set; }
        public string Description { get; set; }
        public string CountryCode { get; set; }
        public string LanguageCode { get; set; }
        /// <summary>
        /// GroupId is always required, while UserId may be null.
        /// </summary>
        public int GroupId { get; set; }
        public int? UserId { get; set; }
        public string UniqueIdentifier { get; set; }
    }
}
