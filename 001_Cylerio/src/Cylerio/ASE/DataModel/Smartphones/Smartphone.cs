using System;
using System.Collections.Generic;
using Cylerio.ASE.DataModel.DataObject;

namespace Cylerio.ASE.DataModel.Smartphones
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum SmartphoneKind
    {
        Iphone,
        Android,
        WindowsPhone,
        WindowsApp
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public static class SmartphoneKindConvertor
    {
        /// <summary>
        /// Gives the member name, e.g. "Iphone", which ToEnum reads back.
        /// </summary>
        public static string ToString(SmartphoneKind kind)
        {
            return kind.ToString();
        }

        public static SmartphoneKind ToEnum(string kind)
        {
            // Case is ignored, so "android" gives Android. Null throws ArgumentNullException, an
            // empty or unknown name ArgumentException; a digit string such as "7" gives a value
            // that is no named member.
            return (SmartphoneKind)Enum.Parse(typeof(SmartphoneKind), kind, true);
        }
    }

    /// <summary>
    /// A smartphone with the alert app: its device, app, push id, last location and groups.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Smartphone : IdObject
    {
        /// <summary>
        /// Holds its own location, language and description fields rather than deriving from
        /// Contact; GroupIdList always starts empty.
        /// </summary>
        public Smartphone(int id, double? latitude, double? longitude, double? radius, string description, string countryCode, string languageCode,
                          SmartphoneKind kind, string uniqueIdentifier, string deviceId, string deviceName, string appId, string appVersion, string pushId,
                          DateTime creationDateTime, DateTime locationDateTime, DateTime lastTimeUpdated, int numberOfFails, string smartphoneAppName)
            : base(id)
        {
            Latitude = latitude;
            Longitude = longitude;
            Radius = radius;
            Description = description;
            CountryCode = countryCode;
            LanguageCode = languageCode;
            Kind = kind;
            UniqueIdentifier = uniqueIdentifier;
            DeviceId = deviceId;
            DeviceName = deviceName;
            AppId = appId;
            AppVersion = appVersion;
            PushId = pushId;
            CreationDateTime = creationDateTime;
            LocationDateTime = locationDateTime;
            LastTimeUpdated = lastTimeUpdated;
            NumberOfFails = numberOfFails;
            SmartphoneAppName = smartphoneAppName;
            // Unlike Group and Site there is no add method; callers fill or replace the whole list
            // through its public setter.
            GroupIdList = new List<int>();
        }

        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public double? Radius { get; set; }
        public string Description { get; set; }
        public string CountryCode { get; set; }
        public string LanguageCode { get; set; }
        public SmartphoneKind Kind { get; set; }
        public string UniqueIdentifier { get; set; }
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string AppId { get; set; }
        public string AppVersion { get; set; }
        public string PushId { get; set; }
        public DateTime CreationDateTime { get; set; }
        public DateTime LocationDateTime { get; set; }
        public DateTime LastTimeUpdated { get; set; }
        public int NumberOfFails { get; set; }
        public string SmartphoneAppName { get; set; }
        public List<int> GroupIdList { get; set; }
    }

    /// <summary>
    /// An alert app with the keys its push services need.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SmartphoneApp
    {
        /// <summary>
        /// Each key, certificate and password is stored as given, with no check; any may be null.
        /// </summary>
        public SmartphoneApp(int id, int? alias, string name, string iPhoneCertificate, string iPhonePassword, string androidApiKey,
                             string windowsPackageSid, string windowsCrypticKey, string uniqueAppName)
        {
            Id = id;
            Alias = alias;
            Name = name;
            IPhoneCertificate = iPhoneCertificate;
            IPhonePassword = iPhonePassword;
            AndroidApiKey = androidApiKey;
            WindowsPackageSid = windowsPackageSid;
            WindowsCrypticKey = windowsCrypticKey;
            UniqueAppName = uniqueAppName;
        }

        public int Id { get; set; }
        public int? Alias { get; set; }
        public string Name { get; set; }
        public string IPhoneCertificate { get; set; }
        public string IPhonePassword { get; set; }
        public string AndroidApiKey { get; set; }
        public string WindowsPackageSid { get; set; }
        public string WindowsCrypticKey { get; set; }
        public string UniqueAppName { get; set; }
    }

    /// <summary>
    /// One earlier location of a smartphone.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SmartphoneLocationHistory
    {
        /// <summary>
        /// The id comes last here, after the location values, unlike the other constructors in this
        /// file.
        /// </summary>
        public SmartphoneLocationHistory(int smartphoneId, double? latitude, double? longitude, DateTime locationDateTime, int id)
        {
            SmartphoneId = smartphoneId;
            Latitude = latitude;
            Longitude = longitude;
            LocationDateTime = locationDateTime;
            Id = id;
        }

        public int Id { get; set; }
        public int SmartphoneId { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public DateTime LocationDateTime { get; set; }
    }
}
