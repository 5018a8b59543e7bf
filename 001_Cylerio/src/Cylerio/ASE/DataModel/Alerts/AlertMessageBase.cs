using System;

namespace Cylerio.ASE.DataModel.Alerts
{
    /// <summary>
    /// Unknown is 0, the default, so a new object starts with it. GetStatusString maps it to null.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum AlertStatus
    {
        Unknown,
        Running,
        Completed,
        Failed
    }

    /// <summary>
    /// Sent, failed and total number of the outputs of one kind of an alert.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class CountOfOutputs
    {
        /// <summary>
        /// The values are kept as given. Nothing here keeps Send plus Failed within Total.
        /// </summary>
        public int Failed { get; set; }
        public int Send { get; set; }
        public int Total { get; set; }

        /// <summary>
        /// The text DatabaseManager.UpdateEvent writes into the alert's summary event.
        /// </summary>
        public override string ToString()
        {
            // Send = 8, Failed = 2, Total = 10 gives "8 sent, 2 failed of 10".
            return string.Format("{0} sent, {1} failed of {2}", Send, Failed, Total);
        }
    }

    /// <summary>
    /// What alerts, messages and e-mail messages share: the stored row of the Alerts table.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class AlertMessageBase
    {
        /// <summary>
        /// Every counter starts non-null with zero values, so a fresh object can be read without
        /// null checks. SetValues replaces the counters with whatever it is given, null included.
        /// </summary>
        protected AlertMessageBase()
        {
            CountOfEmails = new CountOfOutputs();
            CountOfSms = new CountOfOutputs();
            CountOfIphones = new CountOfOutputs();
            CountOfAndroids = new CountOfOutputs();
            CountOfWindowsApps = new CountOfOutputs();
            CountOfWindowsPhones = new CountOfOutputs();
            CountOfSocialMedia = new CountOfOutputs();
        }

        public int Id { get; set; }
        public string MessageId { get; set; }
        public int DomainId { get; set; }
        public ProgramType Program { get; set; }
        public AlertStatus Status { get; set; }
        public string XmlSource { get; set; }
        public string OutputEmail { get; set; }
        public string OutputSms { get; set; }
        public string OutputSmartphone { get; set; }
        public DateTime DateTimeStart { get; set; }
        public DateTime DateTimeStop { get; set; }
        public string GisItemXml { get; set; }
        public int? SmsAccountId { get; set; }
        public string SmsAccountFrom { get; set; }
        public CountOfOutputs CountOfEmails { get; set; }
        public CountOfOutputs CountOfSms { get; set; }
        public CountOfOutputs CountOfIphones { get; set; }
        public CountOfOutputs CountOfAndroids { get; set; }
        public CountOfOutputs CountOfWindowsApps { get; set; }
        public CountOfOutputs CountOfWindowsPhones { get; set; }
        public CountOfOutputs CountOfSocialMedia { get; set; }

        /// <summary>
        /// The string stored in the Status column; Unknown has none (null).
        /// </summary>
        public static string GetStatusString(AlertStatus status)
        {
            // Only the three named states produce text. Unknown, and any integer cast to
            // AlertStatus outside the enum, give null.
            switch (status)
            {
                case AlertStatus.Running:
                case AlertStatus.Completed:
                case AlertStatus.Failed:
                    return status.ToString();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Sets the values read from a stored Alerts row; a null program keeps the current one.
        /// </summary>
        public void SetValues(int id, int domainId, string messageId, AlertStatus status, ProgramType? program, string xmlSource,
                              string outputSms, string outputEmail, string outputSmartphone, DateTime dateTimeStart, DateTime dateTimeStop,
                              CountOfOutputs countOfEmails, CountOfOutputs countOfSms, CountOfOutputs countOfIphones, CountOfOutputs countOfAndroids,
                              CountOfOutputs countOfWindowsApps, CountOfOutputs countOfWindowsPhones, CountOfOutputs countOfSocialMedia,
                              string gisItemXml, int? smsAccountId, string smsAccountFrom)
        {
            Id = id;
            DomainId = domainId;
            MessageId = messageId;
            Status = status;
            // Program is the only value SetValues can leave unchanged.
            if (program.HasValue)
                Program = program.Value;
            XmlSource = xmlSource;
            OutputSms = outputSms;
            OutputEmail = outputEmail;
            OutputSmartphone = outputSmartphone;
            DateTimeStart = dateTimeStart;
            DateTimeStop = dateTimeStop;
            // The counter objects are kept by reference, not copied, so later changes made by the
            // caller show here.
            CountOfEmails = countOfEmails;
            CountOfSms = countOfSms;
            CountOfIphones = countOfIphones;
            CountOfAndroids = countOfAndroids;
            CountOfWindowsApps = countOfWindowsApps;
            CountOfWindowsPhones = countOfWindowsPhones;
            CountOfSocialMedia = countOfSocialMedia;
            GisItemXml = gisItemXml;
            SmsAccountId = smsAccountId;
            SmsAccountFrom = smsAccountFrom;
        }
    }

    /// <summary>
    /// Element names of the alert XML.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class TagLibrary
    {
        public const string LanguageItemsTag = "LanguageItems";
    }
}
