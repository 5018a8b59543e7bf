using System.Collections.Generic;

namespace Cylerio.ASE.DataModel.DataObject
{
    /// <summary>
    /// A site of a domain: its default groups, the outputs it has and the groups linked to it.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Site : IdObject
    {
        public Site(int id, int? msSiteId, string name, int defaultGroupId, int defaultGroupMsId, int defaultGroupAsId, int domainId,
                    bool hasEmail, bool hasSms, bool hasSmartphone, bool hasSocialMedia)
            : base(id)
        {
            // MSSiteId may be null, but the three default group ids and the domain id are always
            // required.
            MSSiteId = msSiteId;
            Name = name;
            DefaultGroupId = defaultGroupId;
            DefaultGroupMsId = defaultGroupMsId;
            DefaultGroupAsId = defaultGroupAsId;
            DomainId = domainId;
            HasEmail = hasEmail;
            HasSms = hasSms;
            HasSmartphone = hasSmartphone;
            HasSocialMedia = hasSocialMedia;
            // Always starts empty; groups come only through AddGroup or direct changes to the
            // list.
            GroupIdList = new List<int>();
        }

        public int? MSSiteId { get; set; }
        public string Name { get; set; }
        public int DefaultGroupId { get; set; }
        public int DefaultGroupMsId { get; set; }
        public int DefaultGroupAsId { get; set; }
        public int DomainId { get; set; }
        public bool HasEmail { get; set; }
        public bool HasSms { get; set; }
        public bool HasSmartphone { get; set; }
        public bool HasSocialMedia { get; set; }
        public List<int> GroupIdList { get; private set; }

        /// <summary>
        /// An id already in the list is skipped, so the list never holds a duplicate added here.
        /// </summary>
        public void AddGroup(int groupId)
        {
            if (!GroupIdList.Contains(groupId))
                GroupIdList.Add(groupId);
        }
    }
}
