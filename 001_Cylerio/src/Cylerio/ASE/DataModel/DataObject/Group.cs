using System.Collections.Generic;
using Cylerio.ASE.DataModel.Alerts;

namespace Cylerio.ASE.DataModel.DataObject
{
    /// <summary>
    /// A group of contacts, with the sites it belongs to and the number of contacts of each kind.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Group : IdObject
    {
        public Group(int id, string name, string description, int? alias, ProgramType programType, int? domainId, int? msDomainId, bool isDefaultGroup,
                     List<int> siteIdList, List<int> msSiteIdList)
            : base(id)
        {
            Name = name;
            Description = description;
            Alias = alias;
            ProgramType = programType;
            DomainId = domainId;
            MsDomainId = msDomainId;
            IsDefaultGroup = isDefaultGroup;
            // A non-null list is kept as the same instance, not copied, so later changes by the
            // caller show here; null becomes an empty list.
            SiteIdList = siteIdList ?? new List<int>();
            MsSiteIdList = msSiteIdList ?? new List<int>();
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public int? Alias { get; set; }
        public ProgramType ProgramType { get; set; }
        public int? DomainId { get; set; }
        public int? MsDomainId { get; set; }
        public bool IsDefaultGroup { get; set; }
        public List<int> SiteIdList { get; private set; }
        public List<int> MsSiteIdList { get; private set; }
        /// <summary>
        /// The counts are not constructor arguments; they stay zero until set.
        /// </summary>
        public int EmailCount { get; set; }
        public int SmsCount { get; set; }
        public int SmartphoneCount { get; set; }
        public int SocialMediaAccountsCount { get; set; }

        /// <summary>
        /// Adds the site only once; a second call with the same id does nothing. Contains scans the
        /// whole list.
        /// </summary>
        public void AddSite(int siteId)
        {
            if (!SiteIdList.Contains(siteId))
                SiteIdList.Add(siteId);
        }

        /// <summary>
        /// Same rule as AddSite: an id already in the list is not added again.
        /// </summary>
        public void AddMsSite(int msSiteId)
        {
            if (!MsSiteIdList.Contains(msSiteId))
                MsSiteIdList.Add(msSiteId);
        }
    }
}
