using System.Collections.Generic;

namespace Cylerio.ASE.DataModel.DataObject
{
    /// <summary>
    /// A domain of the message server, with its SMS account, e-mail settings and SMTP servers.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Domain : IdObject
    {
        public Domain(int id, string name, int msgServerDomainId, int? smsAccountId, List<int> domainEmailSettingsIdList, List<int> smtpServerIdList, int? defaultDomainEmailSettingsId)
            : base(id)
        {
            Name = name;
            MsgServerDomainId = msgServerDomainId;
            SmsAccountId = smsAccountId;
            // Null lists become empty ones, so callers can add to them or call Contains without a
            // null check.
            DomainEmailSettingsIdList = domainEmailSettingsIdList ?? new List<int>();
            SmtpServerIdList = smtpServerIdList ?? new List<int>();
            DefaultDomainEmailSettingsId = defaultDomainEmailSettingsId;
        }

        public string Name { get; set; }
        public int MsgServerDomainId { get; set; }
        public int? SmsAccountId { get; set; }
        public List<int> DomainEmailSettingsIdList { get; set; }
        /// <summary>
        /// The setter is private; AddSmtpServer never adds an id twice, but duplicates in a list
        /// passed to the constructor stay.
        /// </summary>
        public List<int> SmtpServerIdList { get; private set; }
        public int? DefaultDomainEmailSettingsId { get; set; }

        public void AddSmtpServer(int smtpServerId)
        {
            if (!SmtpServerIdList.Contains(smtpServerId))
                SmtpServerIdList.Add(smtpServerId);
        }
    }
}
