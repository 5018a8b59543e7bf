using System;
using System.Collections.Generic;
using System.Xml;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.Alerts;

namespace Cylerio.ASE.DataModel.Smartphones
{
    /// <summary>
    /// Sites with the program whose groups a smartphone joins (All, AS, MS or MS_AS).
    /// </summary>
    public interface ISiteList
    {
        /// <summary>
        /// programType is a name read by ProgramTypeConvertor.ToEnum.
        /// </summary>
        void AddSite(int siteId, string programType);
    }

    /// <summary>
    /// Smartphones, each with the sites whose groups it joins.
    /// </summary>
    public interface ISiteSmartphoneList
    {
        /// <summary>
        /// Coordinates arrive as objects and are turned into double? by
        /// Convertor.GetNullableDouble; locationDateTime is xs:dateTime text or empty.
        /// </summary>
        void AddSmartphone(string description, string kind, string uniqueIdentifier, string deviceId, string deviceName,
                           string appId, string appVersion, object oLatitude, object oLongitude, object oRadius, string locationDateTime,
                           string pushId, string smartphoneUniqueAppName, ISiteList siteList, string countryCode, string languageCode);
    }

    /// <summary>
    /// Smartphones, each with the ids of the groups it belongs to.
    /// </summary>
    public interface IGroupSmartphoneList
    {
        /// <summary>
        /// groupIdList is an object array turned into ints by Convertor.CastObjectArrayToIntList.
        /// </summary>
        void AddSmartphone(string description, string kind, string uniqueIdentifier, string deviceId, string deviceName,
                           string appId, string appVersion, object oLatitude, object oLongitude, object oRadius, string locationDateTime,
                           string pushId, string smartphoneUniqueAppName, object[] groupIdList, string countryCode, string languageCode);
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class SiteList : ISiteList
    {
        public SiteList()
        {
            Sites = new Dictionary<int, ProgramType>();
        }

        public Dictionary<int, ProgramType> Sites { get; private set; }

        public void AddSite(int siteId, string programType)
        {
            // Indexer assignment, so adding the same site again replaces its program type instead
            // of throwing.
            Sites[siteId] = ProgramTypeConvertor.ToEnum(programType);
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class SiteSmartphoneList : ISiteSmartphoneList
    {
        public SiteSmartphoneList()
        {
            SmartphoneList = new Dictionary<Smartphone, SiteList>();
        }

        public Dictionary<Smartphone, SiteList> SmartphoneList { get; private set; }

        public void AddSmartphone(string description, string kind, string uniqueIdentifier, string deviceId, string deviceName,
                                  string appId, string appVersion, object oLatitude, object oLongitude, object oRadius, string locationDateTime,
                                  string pushId, string smartphoneUniqueAppName, ISiteList siteList, string countryCode, string languageCode)
        {
            // The cast needs the list to be a SiteList; any other ISiteList throws
            // InvalidCastException. Dictionary.Add throws if the same smartphone key is added
            // twice.
            SmartphoneList.Add(GroupSmartphoneList.CreateSmartphone(description, kind, uniqueIdentifier, deviceId, deviceName, appId, appVersion,
                                   oLatitude, oLongitude, oRadius, locationDateTime, pushId, smartphoneUniqueAppName, countryCode, languageCode),
                               (SiteList)siteList);
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class GroupSmartphoneList : IGroupSmartphoneList
    {
        public GroupSmartphoneList()
        {
            SmartphoneList = new List<Smartphone>();
        }

        public List<Smartphone> SmartphoneList { get; private set; }

        public void AddSmartphone(string description, string kind, string uniqueIdentifier, string deviceId, string deviceName,
                                  string appId, string appVersion, object oLatitude, object oLongitude, object oRadius, string locationDateTime,
                                  string pushId, string smartphoneUniqueAppName, object[] groupIdList, string countryCode, string languageCode)
        {
            Smartphone smartphone = CreateSmartphone(description, kind, uniqueIdentifier, deviceId, deviceName, appId, appVersion,
                                                     oLatitude, oLongitude, oRadius, locationDateTime, pushId, smartphoneUniqueAppName, countryCode, languageCode);
            // Replaces the empty list the constructor made with the converted group ids.
            smartphone.GroupIdList = Convertor.CastObjectArrayToIntList(groupIdList);
            SmartphoneList.Add(smartphone);
        }

        /// <summary>
        /// A smartphone from the plain values of the outside caller, converted as
        /// ExternalInterfaceClient.CreateSmartphone converts them.
        /// </summary>
        internal static Smartphone CreateSmartphone(string description, string kind, string uniqueIdentifier, string deviceId, string deviceName,
                                                    string appId, string appVersion, object oLatitude, object oLongitude, object oRadius, string locationDateTime,
                                                    string pushId, string smartphoneUniqueAppName, string countryCode, string languageCode)
        {
            // A null or empty date leaves DateTime.MinValue as the location time.
            DateTime smartphoneLocationDateTime = DateTime.MinValue;
            if (!string.IsNullOrEmpty(locationDateTime))
                smartphoneLocationDateTime = XmlConvert.ToDateTime(locationDateTime, XmlDateTimeSerializationMode.Utc);
            // Id is always -1, creation time MinValue, last update the current UTC time and zero
            // fails. Text values pass through TrimPhpDotNetUtf8, but the country and language
            // codes do not.
            return new Smartphone(-1, Convertor.GetNullableDouble(oLatitude), Convertor.GetNullableDouble(oLongitude), Convertor.GetNullableDouble(oRadius),
                                  Convertor.TrimPhpDotNetUtf8(description), countryCode, languageCode, SmartphoneKindConvertor.ToEnum(kind),
                                  Convertor.TrimPhpDotNetUtf8(uniqueIdentifier), Convertor.TrimPhpDotNetUtf8(deviceId), Convertor.TrimPhpDotNetUtf8(deviceName),
                                  Convertor.TrimPhpDotNetUtf8(appId), Convertor.TrimPhpDotNetUtf8(appVersion), Convertor.TrimPhpDotNetUtf8(pushId),
                                  DateTime.MinValue, smartphoneLocationDateTime, DateTime.UtcNow, 0, Convertor.TrimPhpDotNetUtf8(smartphoneUniqueAppName));
        }
    }
}
