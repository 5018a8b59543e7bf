using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.Communication;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.ASE.DataModel.Smartphones;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries
{
    /// <summary>
    /// Writes the values of the data objects as XML elements for the answers.
    /// </summary>
    internal static class MessageElements
    {
        /// <summary>
        /// Null becomes an empty element. Doubles use the round-trip "R" format with the invariant
        /// culture, so 0.1 is written as "0.1" and not as "0,1" under a comma-decimal culture.
        /// </summary>
        internal static XElement Value(string name, object value)
        {
            if (value == null)
                return new XElement(name);
            if (value is double)
                return new XElement(name, ((double)value).ToString("R", CultureInfo.InvariantCulture));
            // Local times are converted to UTC before writing. For example, 12:00 local at UTC+2
            // is written as 10:00Z.
            if (value is DateTime)
                return new XElement(name, XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.Utc));
            // Every other type goes through the invariant culture, so ints, bools and enums are
            // written the same on every machine.
            return new XElement(name, Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// One layout serves both e-mail and SMS contacts. Only the name and value of the address
        /// element differ, for example EmailAddress versus Number.
        /// </summary>
        internal static XElement Contact(string name, DataModel.Contact contact, string addressName, string address)
        {
            return new XElement(name,
                Value("Id", contact.Id), Value("GroupId", contact.GroupId), Value(addressName, address),
                Value("Description", contact.Description), Value("Latitude", contact.Latitude), Value("Longitude", contact.Longitude),
                Value("UniqueIdentifier", contact.UniqueIdentifier), Value("CountryCode", contact.CountryCode), Value("LanguageCode", contact.LanguageCode));
        }

        internal static XElement Smartphone(Smartphone smartphone)
        {
            return new XElement("Smartphone",
                Value("Id", smartphone.Id), Value("Description", smartphone.Description), Value("Kind", SmartphoneKindConvertor.ToString(smartphone.Kind)),
                Value("UniqueIdentifier", smartphone.UniqueIdentifier), Value("DeviceId", smartphone.DeviceId), Value("DeviceName", smartphone.DeviceName),
                Value("AppId", smartphone.AppId), Value("AppVersion", smartphone.AppVersion), Value("Latitude", smartphone.Latitude),
                Value("Longitude", smartphone.Longitude), Value("Radius", smartphone.Radius), Value("LocationDateTime", smartphone.LocationDateTime),
                Value("PushId", smartphone.PushId), Value("SmartphoneUniqueAppName", smartphone.SmartphoneAppName),
                new XElement("GroupIdList", (smartphone.GroupIdList ?? new List<int>()).Select(id => Value("GroupId", id))),
                Value("CountryCode", smartphone.CountryCode), Value("LanguageCode", smartphone.LanguageCode));
        }

        /// <summary>
        /// The element is written as Location, not GisInformation.
        /// </summary>
        internal static XElement GisInformation(GisInformationObject gisInformation)
        {
            return new XElement("Location",
                Value("Id", gisInformation.Id), Value("Name", gisInformation.Name), Value("Latitude", gisInformation.Latitude),
                Value("Longitude", gisInformation.Longitude), Value("Radius", gisInformation.Radius));
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public static class ConfigurationMessageLibrary
    {
        /// <summary>
        /// Sender and receiver are null here. Unlike the other builders, this one returns the
        /// finished XML string rather than a Message.
        /// </summary>
        public static string CreateInitializeAnswer(AnswerResult answerResult, List<string> parameterList)
        {
            return new StandardAnswerMessage(null, null, "Initialize", answerResult, parameterList).XmlMessage;
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public static class EmailMessageLibrary
    {
        public static Message CreateCreateEmailAnswer(string sender, string receiver, List<Email> emailList)
        {
            return new Message(sender, receiver, "CreateEmail", AnswerResult.Ok, null, Emails(emailList));
        }

        public static Message CreateGetEmailAnswer(string sender, string receiver, List<Email> emailList)
        {
            return new Message(sender, receiver, "GetEmail", AnswerResult.Ok, null, Emails(emailList));
        }

        public static Message CreateUpdateEmailAnswer(string sender, string receiver, Email email)
        {
            // The single e-mail is wrapped in a one-item list, so the answer keeps the same Emails
            // layout as create and get.
            return new Message(sender, receiver, "UpdateEmail", AnswerResult.Ok, null, Emails(new List<Email> { email }));
        }

        /// <summary>
        /// emailList must not be null, because Select on a null list throws ArgumentNullException.
        /// </summary>
        private static XElement Emails(List<Email> emailList)
        {
            return new XElement("Emails", emailList.Select(email => MessageElements.Contact("Email", email, "EmailAddress", email.EmailAddress)));
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public static class SmsMessageLibrary
    {
        public static Message CreateCreateSmsAnswer(string sender, string receiver, List<DataModel.Sms.Sms> smsList)
        {
            return new Message(sender, receiver, "CreateSms", AnswerResult.Ok, null, SmsElements(smsList));
        }

        public static Message CreateGetSmsAnswer(string sender, string receiver, List<DataModel.Sms.Sms> smsList)
        {
            return new Message(sender, receiver, "GetSms", AnswerResult.Ok, null, SmsElements(smsList));
        }

        public static Message CreateUpdateSmsAnswer(string sender, string receiver, DataModel.Sms.Sms sms)
        {
            return new Message(sender, receiver, "UpdateSms", AnswerResult.Ok, null, SmsElements(new List<DataModel.Sms.Sms> { sms }));
        }

        private static XElement SmsElements(List<DataModel.Sms.Sms> smsList)
        {
            return new XElement("SmsList", smsList.Select(sms => MessageElements.Contact("Sms", sms, "Number", sms.PhoneNumber)));
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public static class SmartphoneMessageLibrary
    {
        public static Message CreateCreateSmartphoneAnswer(string sender, string receiver, Smartphone smartphone)
        {
            return new Message(sender, receiver, "CreateSmartphone", AnswerResult.Ok, null, new XElement("Smartphones", MessageElements.Smartphone(smartphone)));
        }

        public static Message CreateUpdateSmartphoneAnswer(string sender, string receiver, Smartphone smartphone)
        {
            return new Message(sender, receiver, "UpdateSmartphone", AnswerResult.Ok, null, new XElement("Smartphones", MessageElements.Smartphone(smartphone)));
        }

        public static Message CreateGetSmartphoneAnswer(string sender, string receiver, List<Smartphone> smartphoneList)
        {
            return new Message(sender, receiver, "GetSmartphone", AnswerResult.Ok, null, new XElement("Smartphones", smartphoneList.Select(MessageElements.Smartphone)));
        }

        public static Message CreateUpdateSmartphoneGisInformationAnswer(string sender, string receiver, List<GisInformationObject> gisInformationObjectList)
        {
            // The command name is spelled UpdateSmartphoneGISInformation. A null list gives an
            // empty Locations element.
            return new Message(sender, receiver, "UpdateSmartphoneGISInformation", AnswerResult.Ok, null,
                               new XElement("Locations", (gisInformationObjectList ?? new List<GisInformationObject>()).Select(MessageElements.GisInformation)));
        }
    }
}
