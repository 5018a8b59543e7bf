// Typed tables of DataSetEAS: columns, types, lengths and nullability as the table adapters use them.
// The DataSet's own methods are in the Designer file.
#pragma warning disable 1591

namespace Cylerio.ASE.DAL {

    public partial class DataSetEAS : global::System.Data.DataSet {
        /// <summary>
        /// These are the typed table instances held by this data set. The nested classes below
        /// define their columns, lengths and keys.
        /// </summary>
        private KP_Sites_GroupsDataTable tableKP_Sites_Groups;
        private GroupsDataTable tableGroups;
        private EmailsDataTable tableEmails;
        private SmsDataTable tableSms;
        private SitesDataTable tableSites;
        private SmtpServersDataTable tableSmtpServers;
        private KP_SmtpServers_DomainsDataTable tableKP_SmtpServers_Domains;
        private AlertsDataTable tableAlerts;
        private EventsDataTable tableEvents;
        private SmsAccountsDataTable tableSmsAccounts;
        private SmsLoggingDataTable tableSmsLogging;
        private EmailConfirmationsDataTable tableEmailConfirmations;
        private SmsConfirmationsDataTable tableSmsConfirmations;
        private ASEConfigurationDataTable tableASEConfiguration;
        private ASETaskDataTable tableASETask;
        private ActiveOutputDataTable tableActiveOutput;
        private DomainsDataTable tableDomains;
        private TemplatesDataTable tableTemplates;
        private KP_ASEServers_TemplatesDataTable tableKP_ASEServers_Templates;
        private ASEServersDataTable tableASEServers;
        private MSServersDataTable tableMSServers;
        private KP_ASEServers_MSServersDataTable tableKP_ASEServers_MSServers;
        private BackupASEServersDataTable tableBackupASEServers;
        private SmartphoneDataTable tableSmartphone;
        private SmartphoneAppsDataTable tableSmartphoneApps;
        private KP_Smartphones_GroupsDataTable tableKP_Smartphones_Groups;
        private SmartphoneLocationHistoryDataTable tableSmartphoneLocationHistory;
        private SocialMediaAccountsDataTable tableSocialMediaAccounts;
        private KP_SocialMediaAccounts_GroupsDataTable tableKP_SocialMediaAccounts_Groups;
        private SocialMediaAppsDataTable tableSocialMediaApps;
        private GisInformationDataTable tableGisInformation;
        private EmailSettingsDataTable tableEmailSettings;
        private KP_EmailSettings_DomainsDataTable tableKP_EmailSettings_Domains;
        private global::System.Data.DataRelation relationGroupsSitesGroups;
        private global::System.Data.DataRelation relationGroupsEmails;
        private global::System.Data.DataRelation relationGroupsSms;
        private global::System.Data.DataRelation relationSitesSitesGroups;
        private global::System.Data.DataRelation relationSmtpServers_SmtpServers_Sites;
        private global::System.Data.DataRelation relationSites_SmtpServers_Sites;
        private global::System.Data.DataRelation relationFK_Domains_Groups;
        private global::System.Data.DataRelation relationKP_ASEServers_Templates_ASEServers;
        private global::System.Data.DataRelation relationTemplates_KP_ASEServers_Templates;
        private global::System.Data.DataRelation relationASEServers_KP_ASEServers_MSServers;
        private global::System.Data.DataRelation relationMSServers_KP_ASEServers_MSServers;
        private global::System.Data.DataRelation relationASEServers_BackupASEServers;
        private global::System.Data.DataRelation relationASEServers_BackupASEServers1;

        /// <summary>
        /// InitClass runs between BeginInit and EndInit, so tables, constraints and relations are
        /// set up as a single initialization.
        /// </summary>
        public DataSetEAS() {
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        [global::System.Serializable()]
        public partial class KP_Sites_GroupsDataTable : global::System.Data.TypedTableBase<KP_Sites_GroupsRow> {
            /// <summary>
            /// This is a join table of site ids and group ids. It has no key or unique constraint,
            /// so the same pair may appear twice, and Rows.Find throws MissingPrimaryKeyException.
            /// </summary>
            private global::System.Data.DataColumn columnSiteId;
            private global::System.Data.DataColumn columnGroupId;
            public KP_Sites_GroupsDataTable() {
                this.TableName = "KP_Sites_Groups";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Only naming and locale settings are copied from the given table. Its columns and
            /// rows are not taken over, so the column fields stay null here.
            /// </summary>
            internal KP_Sites_GroupsDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn SiteIdColumn { get { return this.columnSiteId; } }
            public global::System.Data.DataColumn GroupIdColumn { get { return this.columnGroupId; } }
            /// <summary>
            /// base.Clone copies the schema into a new instance. InitVars then rebinds the cached
            /// fields to that instance's own columns.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                KP_Sites_GroupsDataTable cln = ((KP_Sites_GroupsDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new KP_Sites_GroupsDataTable(); }
            /// <summary>
            /// The names here must match the names used in InitClass. A name that is not found
            /// leaves the field null, and the typed accessors then fail.
            /// </summary>
            internal void InitVars() {
                this.columnSiteId = base.Columns["SiteId"];
                this.columnGroupId = base.Columns["GroupId"];
            }
            private void InitClass() {
                this.columnSiteId = new global::System.Data.DataColumn("SiteId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSiteId);
                // Both ids are required. Adding a row with either one left as DBNull fails with
                // NoNullAllowedException.
                this.columnSiteId.AllowDBNull = false;
                this.columnGroupId = new global::System.Data.DataColumn("GroupId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGroupId);
                this.columnGroupId.AllowDBNull = false;
            }
            /// <summary>
            /// NewRow and Fill create rows through this override, so every row in this table is a
            /// KP_Sites_GroupsRow.
            /// </summary>
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new KP_Sites_GroupsRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(KP_Sites_GroupsRow); }
        }

        public partial class KP_Sites_GroupsRow : global::System.Data.DataRow {
            private KP_Sites_GroupsDataTable tableKP_Sites_Groups;
            /// <summary>
            /// The typed owning table is cached once, so each property reaches its column without a
            /// name lookup.
            /// </summary>
            internal KP_Sites_GroupsRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableKP_Sites_Groups = ((KP_Sites_GroupsDataTable)(this.Table));
            }
            /// <summary>
            /// A row from NewRow holds DBNull here until it is assigned, so reading before setting
            /// throws StrongTypingException.
            /// </summary>
            public int SiteId {
                get {
                    try {
                        return ((int)(this[this.tableKP_Sites_Groups.SiteIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'SiteId' in table 'KP_Sites_Groups' is DBNull.", e);
                    }
                }
                set { this[this.tableKP_Sites_Groups.SiteIdColumn] = value; }
            }
            public int GroupId {
                get {
                    try {
                        return ((int)(this[this.tableKP_Sites_Groups.GroupIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'GroupId' in table 'KP_Sites_Groups' is DBNull.", e);
                    }
                }
                set { this[this.tableKP_Sites_Groups.GroupIdColumn] = value; }
            }
        }

        [global::System.Serializable()]
        public partial class GroupsDataTable : global::System.Data.TypedTableBase<GroupsRow> {
            /// <summary>
            /// In Groups, ID is the auto-numbered key. GroupName allows up to 255 characters and
            /// ProgramType up to 50. Every other column accepts DBNull.
            /// </summary>
            private global::System.Data.DataColumn columnID;
            private global::System.Data.DataColumn columnGroupName;
            private global::System.Data.DataColumn columnDescription;
            private global::System.Data.DataColumn columnAlias;
            private global::System.Data.DataColumn columnDomainId;
            private global::System.Data.DataColumn columnProgramType;
            public GroupsDataTable() {
                this.TableName = "Groups";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Only name, locale, namespace and prefix are copied. Columns must already exist
            /// before InitVars can bind them.
            /// </summary>
            internal GroupsDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn IDColumn { get { return this.columnID; } }
            public global::System.Data.DataColumn GroupNameColumn { get { return this.columnGroupName; } }
            public global::System.Data.DataColumn DescriptionColumn { get { return this.columnDescription; } }
            public global::System.Data.DataColumn AliasColumn { get { return this.columnAlias; } }
            public global::System.Data.DataColumn DomainIdColumn { get { return this.columnDomainId; } }
            public global::System.Data.DataColumn ProgramTypeColumn { get { return this.columnProgramType; } }
            /// <summary>
            /// The clone gets fresh column objects. Without InitVars, its fields would still refer
            /// to columns it does not own.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                GroupsDataTable cln = ((GroupsDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new GroupsDataTable(); }
            /// <summary>
            /// These lookups are by exact column name. "ID" here and "Id" in other tables are
            /// separate spellings, and each must match its InitClass.
            /// </summary>
            internal void InitVars() {
                this.columnID = base.Columns["ID"];
                this.columnGroupName = base.Columns["GroupName"];
                this.columnDescription = base.Columns["Description"];
                this.columnAlias = base.Columns["Alias"];
                this.columnDomainId = base.Columns["DomainId"];
                this.columnProgramType = base.Columns["ProgramType"];
            }
            private void InitClass() {
                this.columnID = new global::System.Data.DataColumn("ID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnID);
                // New rows are numbered -1, -2, -3 and so on, so locally added groups never reuse
                // a non-negative key already present.
                this.columnID.AutoIncrement = true;
                this.columnID.AutoIncrementSeed = -1;
                this.columnID.AutoIncrementStep = -1;
                this.columnID.AllowDBNull = false;
                this.columnGroupName = new global::System.Data.DataColumn("GroupName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGroupName);
                // Assigning a longer name throws ArgumentException. For example, a 256-character
                // GroupName is rejected at assignment.
                this.columnGroupName.MaxLength = 255;
                this.columnDescription = new global::System.Data.DataColumn("Description", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDescription);
                this.columnAlias = new global::System.Data.DataColumn("Alias", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAlias);
                this.columnDomainId = new global::System.Data.DataColumn("DomainId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDomainId);
                this.columnProgramType = new global::System.Data.DataColumn("ProgramType", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnProgramType);
                // ProgramType is limited to 50 characters.
                this.columnProgramType.MaxLength = 50;
                // With true as the last argument, ID becomes the primary key, so a duplicate ID
                // raises ConstraintException while constraints are enforced.
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnID}, true));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new GroupsRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(GroupsRow); }
        }

        public partial class GroupsRow : global::System.Data.DataRow {
            private GroupsDataTable tableGroups;
            internal GroupsRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableGroups = ((GroupsDataTable)(this.Table));
            }
            public int ID {
                get {
                    try {
                        return ((int)(this[this.tableGroups.IDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'ID' in table 'Groups' is DBNull.", e);
                    }
                }
                set { this[this.tableGroups.IDColumn] = value; }
            }
            public string GroupName {
                get {
                    // String columns return null for DBNull rather than throwing.
                    if (this.IsGroupNameNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableGroups.GroupNameColumn]));
                }
                set { this[this.tableGroups.GroupNameColumn] = value; }
            }
            public string Description {
                get {
                    if (this.IsDescriptionNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableGroups.DescriptionColumn]));
                }
                set { this[this.tableGroups.DescriptionColumn] = value; }
            }
            /// <summary>
            /// Alias and DomainId accept DBNull but have no IsNull helper. Test IsNull with
            /// AliasColumn or DomainIdColumn before reading, or the cast throws
            /// StrongTypingException.
            /// </summary>
            public int Alias {
                get {
                    try {
                        return ((int)(this[this.tableGroups.AliasColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Alias' in table 'Groups' is DBNull.", e);
                    }
                }
                set { this[this.tableGroups.AliasColumn] = value; }
            }
            public int DomainId {
                get {
                    try {
                        return ((int)(this[this.tableGroups.DomainIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'DomainId' in table 'Groups' is DBNull.", e);
                    }
                }
                set { this[this.tableGroups.DomainIdColumn] = value; }
            }
            public string ProgramType {
                get {
                    if (this.IsProgramTypeNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableGroups.ProgramTypeColumn]));
                }
                set { this[this.tableGroups.ProgramTypeColumn] = value; }
            }
            public bool IsGroupNameNull() { return this.IsNull(this.tableGroups.GroupNameColumn); }
            public bool IsDescriptionNull() { return this.IsNull(this.tableGroups.DescriptionColumn); }
            public bool IsProgramTypeNull() { return this.IsNull(this.tableGroups.ProgramTypeColumn); }
        }

        [global::System.Serializable()]
        public partial class EmailsDataTable : global::System.Data.TypedTableBase<EmailsRow> {
            /// <summary>
            /// Emails holds e-mail contacts. GroupId and EmailAddress are required. The address is
            /// capped at 255 characters, and the country and language codes at 10 each.
            /// </summary>
            private global::System.Data.DataColumn columnID;
            private global::System.Data.DataColumn columnGroupId;
            private global::System.Data.DataColumn columnEmailAddress;
            private global::System.Data.DataColumn columnUserId;
            private global::System.Data.DataColumn columnDescription;
            private global::System.Data.DataColumn columnLatitude;
            private global::System.Data.DataColumn columnLongitude;
            private global::System.Data.DataColumn columnCountryCode;
            private global::System.Data.DataColumn columnLanguageCode;
            private global::System.Data.DataColumn columnUniqueIdentifier_;
            public EmailsDataTable() {
                this.TableName = "Emails";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only naming and locale settings. No columns or rows come across from the
            /// source table.
            /// </summary>
            internal EmailsDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn IDColumn { get { return this.columnID; } }
            public global::System.Data.DataColumn GroupIdColumn { get { return this.columnGroupId; } }
            public global::System.Data.DataColumn EmailAddressColumn { get { return this.columnEmailAddress; } }
            public global::System.Data.DataColumn UserIdColumn { get { return this.columnUserId; } }
            public global::System.Data.DataColumn DescriptionColumn { get { return this.columnDescription; } }
            public global::System.Data.DataColumn LatitudeColumn { get { return this.columnLatitude; } }
            public global::System.Data.DataColumn LongitudeColumn { get { return this.columnLongitude; } }
            public global::System.Data.DataColumn CountryCodeColumn { get { return this.columnCountryCode; } }
            public global::System.Data.DataColumn LanguageCodeColumn { get { return this.columnLanguageCode; } }
            public global::System.Data.DataColumn UniqueIdentifier_Column { get { return this.columnUniqueIdentifier_; } }
            /// <summary>
            /// InitVars rebinds every cached column field to the clone's own columns.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                EmailsDataTable cln = ((EmailsDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new EmailsDataTable(); }
            internal void InitVars() {
                this.columnID = base.Columns["ID"];
                this.columnGroupId = base.Columns["GroupId"];
                this.columnEmailAddress = base.Columns["EmailAddress"];
                this.columnUserId = base.Columns["UserId"];
                this.columnDescription = base.Columns["Description"];
                this.columnLatitude = base.Columns["Latitude"];
                this.columnLongitude = base.Columns["Longitude"];
                this.columnCountryCode = base.Columns["CountryCode"];
                this.columnLanguageCode = base.Columns["LanguageCode"];
                // The column name ends in an underscore, and every lookup by name must include it.
                this.columnUniqueIdentifier_ = base.Columns["UniqueIdentifier_"];
            }
            private void InitClass() {
                this.columnID = new global::System.Data.DataColumn("ID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnID);
                // The negative seed and step give new rows the keys -1, -2, -3 and so on, so they
                // stay apart from non-negative stored keys.
                this.columnID.AutoIncrement = true;
                this.columnID.AutoIncrementSeed = -1;
                this.columnID.AutoIncrementStep = -1;
                this.columnID.AllowDBNull = false;
                this.columnGroupId = new global::System.Data.DataColumn("GroupId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGroupId);
                this.columnGroupId.AllowDBNull = false;
                this.columnEmailAddress = new global::System.Data.DataColumn("EmailAddress", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEmailAddress);
                // EmailAddress forbids DBNull, so the null returned by the row property can only
                // show up on a row whose address was never set.
                this.columnEmailAddress.AllowDBNull = false;
                this.columnEmailAddress.MaxLength = 255;
                this.columnUserId = new global::System.Data.DataColumn("UserId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserId);
                this.columnDescription = new global::System.Data.DataColumn("Description", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDescription);
                // Latitude and Longitude have no default, so an unset coordinate is DBNull and not
                // 0.
                this.columnLatitude = new global::System.Data.DataColumn("Latitude", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLatitude);
                this.columnLongitude = new global::System.Data.DataColumn("Longitude", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLongitude);
                this.columnCountryCode = new global::System.Data.DataColumn("CountryCode", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCountryCode);
                // CountryCode and LanguageCode are each capped at 10 characters. An 11-character
                // code throws ArgumentException on assignment.
                this.columnCountryCode.MaxLength = 10;
                this.columnLanguageCode = new global::System.Data.DataColumn("LanguageCode", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLanguageCode);
                this.columnLanguageCode.MaxLength = 10;
                this.columnUniqueIdentifier_ = new global::System.Data.DataColumn("UniqueIdentifier_", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUniqueIdentifier_);
                this.columnUniqueIdentifier_.MaxLength = 255;
                // ID is the primary key, so Rows.Find(id) works on this table.
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnID}, true));
            }
            /// <summary>
            /// Every row created by NewRow or Fill is an EmailsRow.
            /// </summary>
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new EmailsRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(EmailsRow); }
        }

        public partial class EmailsRow : global::System.Data.DataRow {
            private EmailsDataTable tableEmails;
            internal EmailsRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableEmails = ((EmailsDataTable)(this.Table));
            }
            public int ID {
                get {
                    try {
                        return ((int)(this[this.tableEmails.IDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'ID' in table 'Emails' is DBNull.", e);
                    }
                }
                set { this[this.tableEmails.IDColumn] = value; }
            }
            public int GroupId {
                get {
                    try {
                        return ((int)(this[this.tableEmails.GroupIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'GroupId' in table 'Emails' is DBNull.", e);
                    }
                }
                set { this[this.tableEmails.GroupIdColumn] = value; }
            }
            public string EmailAddress {
                get {
                    if (this.IsEmailAddressNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableEmails.EmailAddressColumn]));
                }
                set { this[this.tableEmails.EmailAddressColumn] = value; }
            }
            /// <summary>
            /// UserId accepts DBNull but has no IsNull helper. Test IsNull with UserIdColumn before
            /// reading.
            /// </summary>
            public int UserId {
                get {
                    try {
                        return ((int)(this[this.tableEmails.UserIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'UserId' in table 'Emails' is DBNull.", e);
                    }
                }
                set { this[this.tableEmails.UserIdColumn] = value; }
            }
            public string Description {
                get {
                    if (this.IsDescriptionNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableEmails.DescriptionColumn]));
                }
                set { this[this.tableEmails.DescriptionColumn] = value; }
            }
            /// <summary>
            /// Read IsLatitudeNull first. A missing coordinate throws StrongTypingException instead
            /// of returning 0.
            /// </summary>
            public double Latitude {
                get {
                    try {
                        return ((double)(this[this.tableEmails.LatitudeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Latitude' in table 'Emails' is DBNull.", e);
                    }
                }
                set { this[this.tableEmails.LatitudeColumn] = value; }
            }
            /// <summary>
            /// Longitude follows the same rule as Latitude: check IsLongitudeNull before reading.
            /// </summary>
            public double Longitude {
                get {
                    try {
                        return ((double)(this[this.tableEmails.LongitudeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Longitude' in table 'Emails' is DBNull.", e);
                    }
                }
                set { this[this.tableEmails.LongitudeColumn] = value; }
            }
            public string CountryCode {
                get {
                    if (this.IsCountryCodeNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableEmails.CountryCodeColumn]));
                }
                set { this[this.tableEmails.CountryCodeColumn] = value; }
            }
            public string LanguageCode {
                get {
                    if (this.IsLanguageCodeNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableEmails.LanguageCodeColumn]));
                }
                set { this[this.tableEmails.LanguageCodeColumn] = value; }
            }
            /// <summary>
            /// The property keeps the trailing underscore of the column name.
            /// </summary>
            public string UniqueIdentifier_ {
                get {
                    if (this.IsUniqueIdentifier_Null()) {
                        return null;
                    }
                    return ((string)(this[this.tableEmails.UniqueIdentifier_Column]));
                }
                set { this[this.tableEmails.UniqueIdentifier_Column] = value; }
            }
            public bool IsEmailAddressNull() { return this.IsNull(this.tableEmails.EmailAddressColumn); }
            public bool IsDescriptionNull() { return this.IsNull(this.tableEmails.DescriptionColumn); }
            public bool IsLatitudeNull() { return this.IsNull(this.tableEmails.LatitudeColumn); }
            public bool IsLongitudeNull() { return this.IsNull(this.tableEmails.LongitudeColumn); }
            public bool IsCountryCodeNull() { return this.IsNull(this.tableEmails.CountryCodeColumn); }
            public bool IsLanguageCodeNull() { return this.IsNull(this.tableEmails.LanguageCodeColumn); }
            public bool IsUniqueIdentifier_Null() { return this.IsNull(this.tableEmails.UniqueIdentifier_Column); }
        }

        [global::System.Serializable()]
        public partial class SmsDataTable : global::System.Data.TypedTableBase<SmsRow> {
            /// <summary>
            /// Sms holds SMS contacts and has the same layout as Emails, with GSMNumber in place of
            /// EmailAddress.
            /// </summary>
            private global::System.Data.DataColumn columnID;
            private global::System.Data.DataColumn columnGroupId;
            private global::System.Data.DataColumn columnGSMNumber;
            private global::System.Data.DataColumn columnUserId;
            private global::System.Data.DataColumn columnDescription;
            private global::System.Data.DataColumn columnLatitude;
            private global::System.Data.DataColumn columnLongitude;
            private global::System.Data.DataColumn columnCountryCode;
            private global::System.Data.DataColumn columnLanguageCode;
            private global::System.Data.DataColumn columnUniqueIdentifier_;
            public SmsDataTable() {
                this.TableName = "Sms";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only naming and locale settings from the given table.
            /// </summary>
            internal SmsDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn IDColumn { get { return this.columnID; } }
            public global::System.Data.DataColumn GroupIdColumn { get { return this.columnGroupId; } }
            public global::System.Data.DataColumn GSMNumberColumn { get { return this.columnGSMNumber; } }
            public global::System.Data.DataColumn UserIdColumn { get { return this.columnUserId; } }
            public global::System.Data.DataColumn DescriptionColumn { get { return this.columnDescription; } }
            public global::System.Data.DataColumn LatitudeColumn { get { return this.columnLatitude; } }
            public global::System.Data.DataColumn LongitudeColumn { get { return this.columnLongitude; } }
            public global::System.Data.DataColumn CountryCodeColumn { get { return this.columnCountryCode; } }
            public global::System.Data.DataColumn LanguageCodeColumn { get { return this.columnLanguageCode; } }
            public global::System.Data.DataColumn UniqueIdentifier_Column { get { return this.columnUniqueIdentifier_; } }
            /// <summary>
            /// The cached column fields are rebound to the clone's own columns.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                SmsDataTable cln = ((SmsDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new SmsDataTable(); }
            /// <summary>
            /// These names must stay in step with the ones in InitClass, or the fields stay null.
            /// </summary>
            internal void InitVars() {
                this.columnID = base.Columns["ID"];
                this.columnGroupId = base.Columns["GroupId"];
                this.columnGSMNumber = base.Columns["GSMNumber"];
                this.columnUserId = base.Columns["UserId"];
                this.columnDescription = base.Columns["Description"];
                this.columnLatitude = base.Columns["Latitude"];
                this.columnLongitude = base.Columns["Longitude"];
                this.columnCountryCode = base.Columns["CountryCode"];
                this.columnLanguageCode = base.Columns["LanguageCode"];
                this.columnUniqueIdentifier_ = base.Columns["UniqueIdentifier_"];
            }
            private void InitClass() {
                this.columnID = new global::System.Data.DataColumn("ID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnID);
                // New rows are numbered -1, -2, -3 and so on, apart from non-negative stored keys.
                this.columnID.AutoIncrement = true;
                this.columnID.AutoIncrementSeed = -1;
                this.columnID.AutoIncrementStep = -1;
                this.columnID.AllowDBNull = false;
                this.columnGroupId = new global::System.Data.DataColumn("GroupId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGroupId);
                this.columnGroupId.AllowDBNull = false;
                this.columnGSMNumber = new global::System.Data.DataColumn("GSMNumber", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGSMNumber);
                // GSMNumber is required and capped at 50 characters. For example, a 51-character
                // number is rejected at assignment.
                this.columnGSMNumber.AllowDBNull = false;
                this.columnGSMNumber.MaxLength = 50;
                this.columnUserId = new global::System.Data.DataColumn("UserId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserId);
                this.columnDescription = new global::System.Data.DataColumn("Description", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDescription);
                this.columnLatitude = new global::System.Data.DataColumn("Latitude", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLatitude);
                this.columnLongitude = new global::System.Data.DataColumn("Longitude", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLongitude);
                this.columnCountryCode = new global::System.Data.DataColumn("CountryCode", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCountryCode);
                this.columnCountryCode.MaxLength = 10;
                this.columnLanguageCode = new global::System.Data.DataColumn("LanguageCode", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLanguageCode);
                this.columnLanguageCode.MaxLength = 10;
                this.columnUniqueIdentifier_ = new global::System.Data.DataColumn("UniqueIdentifier_", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUniqueIdentifier_);
                this.columnUniqueIdentifier_.MaxLength = 255;
                // ID is the primary key, and duplicates raise ConstraintException while
                // constraints are enforced.
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnID}, true));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new SmsRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(SmsRow); }
        }

        public partial class SmsRow : global::System.Data.DataRow {
            private SmsDataTable tableSms;
            internal SmsRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableSms = ((SmsDataTable)(this.Table));
            }
            public int ID {
                get {
                    try {
                        return ((int)(this[this.tableSms.IDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'ID' in table 'Sms' is DBNull.", e);
                    }
                }
                set { this[this.tableSms.IDColumn] = value; }
            }
            public int GroupId {
                get {
                    try {
                        return ((int)(this[this.tableSms.GroupIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'GroupId' in table 'Sms' is DBNull.", e);
                    }
                }
                set { this[this.tableSms.GroupIdColumn] = value; }
            }
            /// <summary>
            /// GSMNumber forbids DBNull, so null appears here only on a row whose number was never
            /// set.
            /// </summary>
            public string GSMNumber {
                get {
                    if (this.IsGSMNumberNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSms.GSMNumberColumn]));
                }
                set { this[this.tableSms.GSMNumberColumn] = value; }
            }
            /// <summary>
            /// UserId accepts DBNull without an IsNull helper. Test IsNull with UserIdColumn first.
            /// </summary>
            public int UserId {
                get {
                    try {
                        return ((int)(this[this.tableSms.UserIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'UserId' in table 'Sms' is DBNull.", e);
                    }
                }
                set { this[this.tableSms.UserIdColumn] = value; }
            }
            public string Description {
                get {
                    if (this.IsDescriptionNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSms.DescriptionColumn]));
                }
                set { this[this.tableSms.DescriptionColumn] = value; }
            }
            /// <summary>
            /// Check IsLatitudeNull and IsLongitudeNull first, because unset coordinates throw
            /// rather than read as 0.
            /// </summary>
            public double Latitude {
                get {
                    try {
                        return ((double)(this[this.tableSms.LatitudeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Latitude' in table 'Sms' is DBNull.", e);
                    }
                }
                set { this[this.tableSms.LatitudeColumn] = value; }
            }
            public double Longitude {
                get {
                    try {
                        return ((double)(this[this.tableSms.LongitudeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Longitude' in table 'Sms' is DBNull.", e);
                    }
                }
                set { this[this.tableSms.LongitudeColumn] = value; }
            }
            public string CountryCode {
                get {
                    if (this.IsCountryCodeNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSms.CountryCodeColumn]));
                }
                set { this[this.tableSms.CountryCodeColumn] = value; }
            }
            public string LanguageCode {
                get {
                    if (this.IsLanguageCodeNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSms.LanguageCodeColumn]));
                }
                set { this[this.tableSms.LanguageCodeColumn] = value; }
            }
            public string UniqueIdentifier_ {
                get {
                    if (this.IsUniqueIdentifier_Null()) {
                        return null;
                    }
                    return ((string)(this[this.tableSms.UniqueIdentifier_Column]));
                }
                set { this[this.tableSms.UniqueIdentifier_Column] = value; }
            }
            public bool IsGSMNumberNull() { return this.IsNull(this.tableSms.GSMNumberColumn); }
            public bool IsDescriptionNull() { return this.IsNull(this.tableSms.DescriptionColumn); }
            public bool IsLatitudeNull() { return this.IsNull(this.tableSms.LatitudeColumn); }
            public bool IsLongitudeNull() { return this.IsNull(this.tableSms.LongitudeColumn); }
            public bool IsCountryCodeNull() { return this.IsNull(this.tableSms.CountryCodeColumn); }
            public bool IsLanguageCodeNull() { return this.IsNull(this.tableSms.LanguageCodeColumn); }
            public bool IsUniqueIdentifier_Null() { return this.IsNull(this.tableSms.UniqueIdentifier_Column); }
        }

        [global::System.Serializable()]
        public partial class SitesDataTable : global::System.Data.TypedTableBase<SitesRow> {
            /// <summary>
            /// In Sites, besides the key, only SiteName has a length limit (255). The four bool
            /// flags and the default group and domain ids accept DBNull.
            /// </summary>
            private global::System.Data.DataColumn columnID;
            private global::System.Data.DataColumn columnMsgServerSiteId;
            private global::System.Data.DataColumn columnSiteName;
            private global::System.Data.DataColumn columnDefaultGroupId;
            private global::System.Data.DataColumn columnDefaultGroupMsId;
            private global::System.Data.DataColumn columnDefaultGroupAsId;
            private global::System.Data.DataColumn columnDomainId;
            private global::System.Data.DataColumn columnEmail;
            private global::System.Data.DataColumn columnSms;
            private global::System.Data.DataColumn columnSmartphone;
            private global::System.Data.DataColumn columnEnableSocialMedia;
            public SitesDataTable() {
                this.TableName = "Sites";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only naming and locale settings. Columns are not created here.
            /// </summary>
            internal SitesDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn IDColumn { get { return this.columnID; } }
            public global::System.Data.DataColumn MsgServerSiteIdColumn { get { return this.columnMsgServerSiteId; } }
            public global::System.Data.DataColumn SiteNameColumn { get { return this.columnSiteName; } }
            public global::System.Data.DataColumn DefaultGroupIdColumn { get { return this.columnDefaultGroupId; } }
            public global::System.Data.DataColumn DefaultGroupMsIdColumn { get { return this.columnDefaultGroupMsId; } }
            public global::System.Data.DataColumn DefaultGroupAsIdColumn { get { return this.columnDefaultGroupAsId; } }
            public global::System.Data.DataColumn DomainIdColumn { get { return this.columnDomainId; } }
            public global::System.Data.DataColumn EmailColumn { get { return this.columnEmail; } }
            public global::System.Data.DataColumn SmsColumn { get { return this.columnSms; } }
            public global::System.Data.DataColumn SmartphoneColumn { get { return this.columnSmartphone; } }
            public global::System.Data.DataColumn EnableSocialMediaColumn { get { return this.columnEnableSocialMedia; } }
            /// <summary>
            /// InitVars points the fields at the clone's own columns.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                SitesDataTable cln = ((SitesDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new SitesDataTable(); }
            internal void InitVars() {
                this.columnID = base.Columns["ID"];
                this.columnMsgServerSiteId = base.Columns["MsgServerSiteId"];
                this.columnSiteName = base.Columns["SiteName"];
                this.columnDefaultGroupId = base.Columns["DefaultGroupId"];
                this.columnDefaultGroupMsId = base.Columns["DefaultGroupMsId"];
                this.columnDefaultGroupAsId = base.Columns["DefaultGroupAsId"];
                this.columnDomainId = base.Columns["DomainId"];
                this.columnEmail = base.Columns["Email"];
                this.columnSms = base.Columns["Sms"];
                this.columnSmartphone = base.Columns["Smartphone"];
                this.columnEnableSocialMedia = base.Columns["EnableSocialMedia"];
            }
            private void InitClass() {
                this.columnID = new global::System.Data.DataColumn("ID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnID);
                // A negative seed and step keep the keys of new sites apart from non-negative
                // stored keys.
                this.columnID.AutoIncrement = true;
                this.columnID.AutoIncrementSeed = -1;
                this.columnID.AutoIncrementStep = -1;
                this.columnID.AllowDBNull = false;
                this.columnMsgServerSiteId = new global::System.Data.DataColumn("MsgServerSiteId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMsgServerSiteId);
                this.columnSiteName = new global::System.Data.DataColumn("SiteName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSiteName);
                this.columnSiteName.MaxLength = 255;
                this.columnDefaultGroupId = new global::System.Data.DataColumn("DefaultGroupId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDefaultGroupId);
                this.columnDefaultGroupMsId = new global::System.Data.DataColumn("DefaultGroupMsId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDefaultGroupMsId);
                this.columnDefaultGroupAsId = new global::System.Data.DataColumn("DefaultGroupAsId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDefaultGroupAsId);
                this.columnDomainId = new global::System.Data.DataColumn("DomainId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDomainId);
                // The bool flags have no default value, so a new row holds DBNull in each of them
                // until set.
                this.columnEmail = new global::System.Data.DataColumn("Email", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEmail);
                this.columnSms = new global::System.Data.DataColumn("Sms", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSms);
                this.columnSmartphone = new global::System.Data.DataColumn("Smartphone", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSmartphone);
                this.columnEnableSocialMedia = new global::System.Data.DataColumn("EnableSocialMedia", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEnableSocialMedia);
                // ID is the primary key of Sites.
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnID}, true));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new SitesRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(SitesRow); }
        }

        public partial class SitesRow : global::System.Data.DataRow {
            private SitesDataTable tableSites;
            internal SitesRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableSites = ((SitesDataTable)(this.Table));
            }
            public int ID {
                get {
                    try {
                        return ((int)(this[this.tableSites.IDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'ID' in table 'Sites' is DBNull.", e);
                    }
                }
                set { this[this.tableSites.IDColumn] = value; }
            }
            public int MsgServerSiteId {
                get {
                    try {
                        return ((int)(this[this.tableSites.MsgServerSiteIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'MsgServerSiteId' in table 'Sites' is DBNull.", e);
                    }
                }
                set { this[this.tableSites.MsgServerSiteIdColumn] = value; }
            }
            public string SiteName {
                get {
                    if (this.IsSiteNameNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSites.SiteNameColumn]));
                }
                set { this[this.tableSites.SiteNameColumn] = value; }
            }
            /// <summary>
            /// DefaultGroupId, DefaultGroupMsId, DefaultGroupAsId and DomainId accept DBNull
            /// without an IsNull helper. Test IsNull with the column before reading.
            /// </summary>
            public int DefaultGroupId {
                get {
                    try {
                        return ((int)(this[this.tableSites.DefaultGroupIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'DefaultGroupId' in table 'Sites' is DBNull.", e);
                    }
                }
                set { this[this.tableSites.DefaultGroupIdColumn] = value; }
            }
            public int DefaultGroupMsId {
                get {
                    try {
                        return ((int)(this[this.tableSites.DefaultGroupMsIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'DefaultGroupMsId' in table 'Sites' is DBNull.", e);
                    }
                }
                set { this[this.tableSites.DefaultGroupMsIdColumn] = value; }
            }
            public int DefaultGroupAsId {
                get {
                    try {
                        return ((int)(this[this.tableSites.DefaultGroupAsIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'DefaultGroupAsId' in table 'Sites' is DBNull.", e);
                    }
                }
                set { this[this.tableSites.DefaultGroupAsIdColumn] = value; }
            }
            public int DomainId {
                get {
                    try {
                        return ((int)(this[this.tableSites.DomainIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'DomainId' in table 'Sites' is DBNull.", e);
                    }
                }
                set { this[this.tableSites.DomainIdColumn] = value; }
            }
            /// <summary>
            /// Email, Sms, Smartphone and EnableSocialMedia throw StrongTypingException on DBNull,
            /// so here an unset flag does not read as false.
            /// </summary>
            public bool Email {
                get {
                    try {
                        return ((bool)(this[this.tableSites.EmailColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Email' in table 'Sites' is DBNull.", e);
                    }
                }
                set { this[this.tableSites.EmailColumn] = value; }
            }
            public bool Sms {
                get {
                    try {
                        return ((bool)(this[this.tableSites.SmsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Sms' in table 'Sites' is DBNull.", e);
                    }
                }
                set { this[this.tableSites.SmsColumn] = value; }
            }
            public bool Smartphone {
                get {
                    try {
                        return ((bool)(this[this.tableSites.SmartphoneColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Smartphone' in table 'Sites' is DBNull.", e);
                    }
                }
                set { this[this.tableSites.SmartphoneColumn] = value; }
            }
            public bool EnableSocialMedia {
                get {
                    try {
                        return ((bool)(this[this.tableSites.EnableSocialMediaColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'EnableSocialMedia' in table 'Sites' is DBNull.", e);
                    }
                }
                set { this[this.tableSites.EnableSocialMediaColumn] = value; }
            }
            /// <summary>
            /// Only MsgServerSiteId and SiteName have IsNull helpers in this row.
            /// </summary>
            public bool IsMsgServerSiteIdNull() { return this.IsNull(this.tableSites.MsgServerSiteIdColumn); }
            public bool IsSiteNameNull() { return this.IsNull(this.tableSites.SiteNameColumn); }
        }

        [global::System.Serializable()]
        public partial class SmtpServersDataTable : global::System.Data.TypedTableBase<SmtpServersRow> {
            /// <summary>
            /// SmtpServers holds SMTP server settings. All text columns are capped at 255.
            /// SmtpPort, SmtpAut, Alias and SmtpDefault accept DBNull without IsNull helpers.
            /// </summary>
            private global::System.Data.DataColumn columnID;
            private global::System.Data.DataColumn columnSmtpServerName;
            private global::System.Data.DataColumn columnSmtpServer;
            private global::System.Data.DataColumn columnSmtpPort;
            private global::System.Data.DataColumn columnSmtpAut;
            private global::System.Data.DataColumn columnSmtpUsername;
            private global::System.Data.DataColumn columnSmtpPassword;
            private global::System.Data.DataColumn columnMailFrom;
            private global::System.Data.DataColumn columnAlias;
            private global::System.Data.DataColumn columnSmtpDefault;
            public SmtpServersDataTable() {
                this.TableName = "SmtpServers";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only naming and locale settings from the given table.
            /// </summary>
            internal SmtpServersDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn IDColumn { get { return this.columnID; } }
            public global::System.Data.DataColumn SmtpServerNameColumn { get { return this.columnSmtpServerName; } }
            public global::System.Data.DataColumn SmtpServerColumn { get { return this.columnSmtpServer; } }
            public global::System.Data.DataColumn SmtpPortColumn { get { return this.columnSmtpPort; } }
            public global::System.Data.DataColumn SmtpAutColumn { get { return this.columnSmtpAut; } }
            public global::System.Data.DataColumn SmtpUsernameColumn { get { return this.columnSmtpUsername; } }
            public global::System.Data.DataColumn SmtpPasswordColumn { get { return this.columnSmtpPassword; } }
            public global::System.Data.DataColumn MailFromColumn { get { return this.columnMailFrom; } }
            public global::System.Data.DataColumn AliasColumn { get { return this.columnAlias; } }
            public global::System.Data.DataColumn SmtpDefaultColumn { get { return this.columnSmtpDefault; } }
            /// <summary>
            /// The cached column fields are rebound to the clone's own columns.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                SmtpServersDataTable cln = ((SmtpServersDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new SmtpServersDataTable(); }
            internal void InitVars() {
                this.columnID = base.Columns["ID"];
                this.columnSmtpServerName = base.Columns["SmtpServerName"];
                this.columnSmtpServer = base.Columns["SmtpServer"];
                this.columnSmtpPort = base.Columns["SmtpPort"];
                this.columnSmtpAut = base.Columns["SmtpAut"];
                this.columnSmtpUsername = base.Columns["SmtpUsername"];
                this.columnSmtpPassword = base.Columns["SmtpPassword"];
                this.columnMailFrom = base.Columns["MailFrom"];
                this.columnAlias = base.Columns["Alias"];
                this.columnSmtpDefault = base.Columns["SmtpDefault"];
            }
            private void InitClass() {
                this.columnID = new global::System.Data.DataColumn("ID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnID);
                // New rows are numbered -1, -2, -3 and so on.
                this.columnID.AutoIncrement = true;
                this.columnID.AutoIncrementSeed = -1;
                this.columnID.AutoIncrementStep = -1;
                this.columnID.AllowDBNull = false;
                this.columnSmtpServerName = new global::System.Data.DataColumn("SmtpServerName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSmtpServerName);
                this.columnSmtpServerName.MaxLength = 255;
                this.columnSmtpServer = new global::System.Data.DataColumn("SmtpServer", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSmtpServer);
                this.columnSmtpServer.MaxLength = 255;
                // SmtpPort has no range check here. Any int, including 0 or a negative value, is
                // stored as given.
                this.columnSmtpPort = new global::System.Data.DataColumn("SmtpPort", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSmtpPort);
                this.columnSmtpAut = new global::System.Data.DataColumn("SmtpAut", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSmtpAut);
                this.columnSmtpUsername = new global::System.Data.DataColumn("SmtpUsername", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSmtpUsername);
                this.columnSmtpUsername.MaxLength = 255;
                this.columnSmtpPassword = new global::System.Data.DataColumn("SmtpPassword", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSmtpPassword);
                this.columnSmtpPassword.MaxLength = 255;
                this.columnMailFrom = new global::System.Data.DataColumn("MailFrom", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMailFrom);
                this.columnMailFrom.MaxLength = 255;
                this.columnAlias = new global::System.Data.DataColumn("Alias", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAlias);
                this.columnSmtpDefault = new global::System.Data.DataColumn("SmtpDefault", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSmtpDefault);
                // ID is the primary key of SmtpServers.
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnID}, true));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new SmtpServersRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(SmtpServersRow); }
        }

        public partial class SmtpServersRow : global::System.Data.DataRow {
            private SmtpServersDataTable tableSmtpServers;
            internal SmtpServersRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableSmtpServers = ((SmtpServersDataTable)(this.Table));
            }
            public int ID {
                get {
                    try {
                        return ((int)(this[this.tableSmtpServers.IDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'ID' in table 'SmtpServers' is DBNull.", e);
                    }
                }
                set { this[this.tableSmtpServers.IDColumn] = value; }
            }
            public string SmtpServerName {
                get {
                    if (this.IsSmtpServerNameNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmtpServers.SmtpServerNameColumn]));
                }
                set { this[this.tableSmtpServers.SmtpServerNameColumn] = value; }
            }
            public string SmtpServer {
                get {
                    if (this.IsSmtpServerNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmtpServers.SmtpServerColumn]));
                }
                set { this[this.tableSmtpServers.SmtpServerColumn] = value; }
            }
            /// <summary>
            /// An unset port throws StrongTypingException rather than giving a default. Test IsNull
            /// with SmtpPortColumn first.
            /// </summary>
            public int SmtpPort {
                get {
                    try {
                        return ((int)(this[this.tableSmtpServers.SmtpPortColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'SmtpPort' in table 'SmtpServers' is DBNull.", e);
                    }
                }
                set { this[this.tableSmtpServers.SmtpPortColumn] = value; }
            }
            /// <summary>
            /// An unset SmtpAut throws rather than reading as false.
            /// </summary>
            public bool SmtpAut {
                get {
                    try {
                        return ((bool)(this[this.tableSmtpServers.SmtpAutColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'SmtpAut' in table 'SmtpServers' is DBNull.", e);
                    }
                }
                set { this[this.tableSmtpServers.SmtpAutColumn] = value; }
            }
            public string SmtpUsername {
                get {
                    if (this.IsSmtpUsernameNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmtpServers.SmtpUsernameColumn]));
                }
                set { this[this.tableSmtpServers.SmtpUsernameColumn] = value; }
            }
            public string SmtpPassword {
                get {
                    if (this.IsSmtpPasswordNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmtpServers.SmtpPasswordColumn]));
                }
                set { this[this.tableSmtpServers.SmtpPasswordColumn] = value; }
            }
            public string MailFrom {
                get {
                    if (this.IsMailFromNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmtpServers.MailFromColumn]));
                }
                set { this[this.tableSmtpServers.MailFromColumn] = value; }
            }
            public int Alias {
                get {
                    try {
                        return ((int)(this[this.tableSmtpServers.AliasColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Alias' in table 'SmtpServers' is DBNull.", e);
                    }
                }
                set { this[this.tableSmtpServers.AliasColumn] = value; }
            }
            /// <summary>
            /// An unset SmtpDefault throws rather than reading as false.
            /// </summary>
            public bool SmtpDefault {
                get {
                    try {
                        return ((bool)(this[this.tableSmtpServers.SmtpDefaultColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'SmtpDefault' in table 'SmtpServers' is DBNull.", e);
                    }
                }
                set { this[this.tableSmtpServers.SmtpDefaultColumn] = value; }
            }
            public bool IsSmtpServerNameNull() { return this.IsNull(this.tableSmtpServers.SmtpServerNameColumn); }
            public bool IsSmtpServerNull() { return this.IsNull(this.tableSmtpServers.SmtpServerColumn); }
            public bool IsSmtpUsernameNull() { return this.IsNull(this.tableSmtpServers.SmtpUsernameColumn); }
            public bool IsSmtpPasswordNull() { return this.IsNull(this.tableSmtpServers.SmtpPasswordColumn); }
            public bool IsMailFromNull() { return this.IsNull(this.tableSmtpServers.MailFromColumn); }
        }

        [global::System.Serializable()]
        public partial class KP_SmtpServers_DomainsDataTable : global::System.Data.TypedTableBase<KP_SmtpServers_DomainsRow> {
            /// <summary>
            /// This is a join table of SMTP server ids and domain ids. Both are required. There is
            /// no key, so duplicate pairs are accepted and Rows.Find is unavailable.
            /// </summary>
            private global::System.Data.DataColumn columnSmtpServerId;
            private global::System.Data.DataColumn columnDomainId;
            public KP_SmtpServers_DomainsDataTable() {
                this.TableName = "KP_SmtpServers_Domains";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only naming and locale settings.
            /// </summary>
            internal KP_SmtpServers_DomainsDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn SmtpServerIdColumn { get { return this.columnSmtpServerId; } }
            public global::System.Data.DataColumn DomainIdColumn { get { return this.columnDomainId; } }
            /// <summary>
            /// InitVars rebinds the two column fields to the clone.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                KP_SmtpServers_DomainsDataTable cln = ((KP_SmtpServers_DomainsDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new KP_SmtpServers_DomainsDataTable(); }
            internal void InitVars() {
                this.columnSmtpServerId = base.Columns["SmtpServerId"];
                this.columnDomainId = base.Columns["DomainId"];
            }
            private void InitClass() {
                this.columnSmtpServerId = new global::System.Data.DataColumn("SmtpServerId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSmtpServerId);
                // A NewRow holds DBNull here until it is assigned, and adding it in that state
                // throws NoNullAllowedException.
                this.columnSmtpServerId.AllowDBNull = false;
                this.columnDomainId = new global::System.Data.DataColumn("DomainId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDomainId);
                this.columnDomainId.AllowDBNull = false;
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new KP_SmtpServers_DomainsRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(KP_SmtpServers_DomainsRow); }
        }

        public partial class KP_SmtpServers_DomainsRow : global::System.Data.DataRow {
            private KP_SmtpServers_DomainsDataTable tableKP_SmtpServers_Domains;
            internal KP_SmtpServers_DomainsRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableKP_SmtpServers_Domains = ((KP_SmtpServers_DomainsDataTable)(this.Table));
            }
            /// <summary>
            /// Both ids throw StrongTypingException if they are read before being set.
            /// </summary>
            public int SmtpServerId {
                get {
                    try {
                        return ((int)(this[this.tableKP_SmtpServers_Domains.SmtpServerIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'SmtpServerId' in table 'KP_SmtpServers_Domains' is DBNull.", e);
                    }
                }
                set { this[this.tableKP_SmtpServers_Domains.SmtpServerIdColumn] = value; }
            }
            public int DomainId {
                get {
                    try {
                        return ((int)(this[this.tableKP_SmtpServers_Domains.DomainIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'DomainId' in table 'KP_SmtpServers_Domains' is DBNull.", e);
                    }
                }
                set { this[this.tableKP_SmtpServers_Domains.DomainIdColumn] = value; }
            }
        }

        [global::System.Serializable()]
        public partial class AlertsDataTable : global::System.Data.TypedTableBase<AlertsRow> {
            /// <summary>
            /// In Alerts, MessageId is required and capped at 255 characters. Status and Program
            /// are capped at 50. Each output channel has Send, Error and Total counters.
            /// </summary>
            private global::System.Data.DataColumn columnId;
            private global::System.Data.DataColumn columnMessageId;
            private global::System.Data.DataColumn columnStatus;
            private global::System.Data.DataColumn columnDate_Time_Start;
            private global::System.Data.DataColumn columnDate_Time_Stop;
            private global::System.Data.DataColumn columnXmlSource;
            private global::System.Data.DataColumn columnDomainId;
            private global::System.Data.DataColumn columnProgram;
            private global::System.Data.DataColumn columnOutputEmail;
            private global::System.Data.DataColumn columnOutputSms;
            private global::System.Data.DataColumn columnOutputSmartphone;
            private global::System.Data.DataColumn columnGisInformation;
            private global::System.Data.DataColumn columnSmsAccountId;
            private global::System.Data.DataColumn columnSmsAccountFrom;
            private global::System.Data.DataColumn columnNumberOfSendEmails;
            private global::System.Data.DataColumn columnNumberOfErrorEmails;
            private global::System.Data.DataColumn columnNumberOfTotalEmails;
            private global::System.Data.DataColumn columnNumberOfSendSmses;
            private global::System.Data.DataColumn columnNumberOfErrorSmses;
            private global::System.Data.DataColumn columnNumberOfTotalSmses;
            private global::System.Data.DataColumn columnNumberOfSendIphones;
            private global::System.Data.DataColumn columnNumberOfErrorIphones;
            private global::System.Data.DataColumn columnNumberOfTotalIphones;
            private global::System.Data.DataColumn columnNumberOfSendAndroids;
            private global::System.Data.DataColumn columnNumberOfErrorAndroids;
            private global::System.Data.DataColumn columnNumberOfTotalAndroids;
            private global::System.Data.DataColumn columnNumberOfSendWindowsPhones;
            private global::System.Data.DataColumn columnNumberOfErrorWindowsPhones;
            private global::System.Data.DataColumn columnNumberOfTotalWindowsPhones;
            private global::System.Data.DataColumn columnNumberOfSendWindowsApps;
            private global::System.Data.DataColumn columnNumberOfErrorWindowsApps;
            private global::System.Data.DataColumn columnNumberOfTotalWindowsApps;
            private global::System.Data.DataColumn columnNumberOfSendSocialMedia;
            private global::System.Data.DataColumn columnNumberOfErrorSocialMedia;
            private global::System.Data.DataColumn columnNumberOfTotalSocialMedia;
            public AlertsDataTable() {
                this.TableName = "Alerts";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only naming and locale settings. The 35 columns are not created here.
            /// </summary>
            internal AlertsDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn IdColumn { get { return this.columnId; } }
            public global::System.Data.DataColumn MessageIdColumn { get { return this.columnMessageId; } }
            public global::System.Data.DataColumn StatusColumn { get { return this.columnStatus; } }
            public global::System.Data.DataColumn Date_Time_StartColumn { get { return this.columnDate_Time_Start; } }
            public global::System.Data.DataColumn Date_Time_StopColumn { get { return this.columnDate_Time_Stop; } }
            public global::System.Data.DataColumn XmlSourceColumn { get { return this.columnXmlSource; } }
            public global::System.Data.DataColumn DomainIdColumn { get { return this.columnDomainId; } }
            public global::System.Data.DataColumn ProgramColumn { get { return this.columnProgram; } }
            public global::System.Data.DataColumn OutputEmailColumn { get { return this.columnOutputEmail; } }
            public global::System.Data.DataColumn OutputSmsColumn { get { return this.columnOutputSms; } }
            public global::System.Data.DataColumn OutputSmartphoneColumn { get { return this.columnOutputSmartphone; } }
            public global::System.Data.DataColumn GisInformationColumn { get { return this.columnGisInformation; } }
            public global::System.Data.DataColumn SmsAccountIdColumn { get { return this.columnSmsAccountId; } }
            public global::System.Data.DataColumn SmsAccountFromColumn { get { return this.columnSmsAccountFrom; } }
            public global::System.Data.DataColumn NumberOfSendEmailsColumn { get { return this.columnNumberOfSendEmails; } }
            public global::System.Data.DataColumn NumberOfErrorEmailsColumn { get { return this.columnNumberOfErrorEmails; } }
            public global::System.Data.DataColumn NumberOfTotalEmailsColumn { get { return this.columnNumberOfTotalEmails; } }
            public global::System.Data.DataColumn NumberOfSendSmsesColumn { get { return this.columnNumberOfSendSmses; } }
            public global::System.Data.DataColumn NumberOfErrorSmsesColumn { get { return this.columnNumberOfErrorSmses; } }
            public global::System.Data.DataColumn NumberOfTotalSmsesColumn { get { return this.columnNumberOfTotalSmses; } }
            public global::System.Data.DataColumn NumberOfSendIphonesColumn { get { return this.columnNumberOfSendIphones; } }
            public global::System.Data.DataColumn NumberOfErrorIphonesColumn { get { return this.columnNumberOfErrorIphones; } }
            public global::System.Data.DataColumn NumberOfTotalIphonesColumn { get { return this.columnNumberOfTotalIphones; } }
            public global::System.Data.DataColumn NumberOfSendAndroidsColumn { get { return this.columnNumberOfSendAndroids; } }
            public global::System.Data.DataColumn NumberOfErrorAndroidsColumn { get { return this.columnNumberOfErrorAndroids; } }
            public global::System.Data.DataColumn NumberOfTotalAndroidsColumn { get { return this.columnNumberOfTotalAndroids; } }
            public global::System.Data.DataColumn NumberOfSendWindowsPhonesColumn { get { return this.columnNumberOfSendWindowsPhones; } }
            public global::System.Data.DataColumn NumberOfErrorWindowsPhonesColumn { get { return this.columnNumberOfErrorWindowsPhones; } }
            public global::System.Data.DataColumn NumberOfTotalWindowsPhonesColumn { get { return this.columnNumberOfTotalWindowsPhones; } }
            public global::System.Data.DataColumn NumberOfSendWindowsAppsColumn { get { return this.columnNumberOfSendWindowsApps; } }
            public global::System.Data.DataColumn NumberOfErrorWindowsAppsColumn { get { return this.columnNumberOfErrorWindowsApps; } }
            public global::System.Data.DataColumn NumberOfTotalWindowsAppsColumn { get { return this.columnNumberOfTotalWindowsApps; } }
            public global::System.Data.DataColumn NumberOfSendSocialMediaColumn { get { return this.columnNumberOfSendSocialMedia; } }
            public global::System.Data.DataColumn NumberOfErrorSocialMediaColumn { get { return this.columnNumberOfErrorSocialMedia; } }
            public global::System.Data.DataColumn NumberOfTotalSocialMediaColumn { get { return this.columnNumberOfTotalSocialMedia; } }
            /// <summary>
            /// The clone gets its own columns, and InitVars rebinds all 35 fields to them.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                AlertsDataTable cln = ((AlertsDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new AlertsDataTable(); }
            /// <summary>
            /// A name that is not found leaves its field null. The matching typed property then
            /// fails on its first access.
            /// </summary>
            internal void InitVars() {
                this.columnId = base.Columns["Id"];
                this.columnMessageId = base.Columns["MessageId"];
                this.columnStatus = base.Columns["Status"];
                this.columnDate_Time_Start = base.Columns["Date_Time_Start"];
                this.columnDate_Time_Stop = base.Columns["Date_Time_Stop"];
                this.columnXmlSource = base.Columns["XmlSource"];
                this.columnDomainId = base.Columns["DomainId"];
                this.columnProgram = base.Columns["Program"];
                this.columnOutputEmail = base.Columns["OutputEmail"];
                this.columnOutputSms = base.Columns["OutputSms"];
                this.columnOutputSmartphone = base.Columns["OutputSmartphone"];
                this.columnGisInformation = base.Columns["GisInformation"];
                this.columnSmsAccountId = base.Columns["SmsAccountId"];
                this.columnSmsAccountFrom = base.Columns["SmsAccountFrom"];
                this.columnNumberOfSendEmails = base.Columns["NumberOfSendEmails"];
                this.columnNumberOfErrorEmails = base.Columns["NumberOfErrorEmails"];
                this.columnNumberOfTotalEmails = base.Columns["NumberOfTotalEmails"];
                this.columnNumberOfSendSmses = base.Columns["NumberOfSendSmses"];
                this.columnNumberOfErrorSmses = base.Columns["NumberOfErrorSmses"];
                this.columnNumberOfTotalSmses = base.Columns["NumberOfTotalSmses"];
                this.columnNumberOfSendIphones = base.Columns["NumberOfSendIphones"];
                this.columnNumberOfErrorIphones = base.Columns["NumberOfErrorIphones"];
                this.columnNumberOfTotalIphones = base.Columns["NumberOfTotalIphones"];
                this.columnNumberOfSendAndroids = base.Columns["NumberOfSendAndroids"];
                this.columnNumberOfErrorAndroids = base.Columns["NumberOfErrorAndroids"];
                this.columnNumberOfTotalAndroids = base.Columns["NumberOfTotalAndroids"];
                this.columnNumberOfSendWindowsPhones = base.Columns["NumberOfSendWindowsPhones"];
                this.columnNumberOfErrorWindowsPhones = base.Columns["NumberOfErrorWindowsPhones"];
                this.columnNumberOfTotalWindowsPhones = base.Columns["NumberOfTotalWindowsPhones"];
                this.columnNumberOfSendWindowsApps = base.Columns["NumberOfSendWindowsApps"];
                this.columnNumberOfErrorWindowsApps = base.Columns["NumberOfErrorWindowsApps"];
                this.columnNumberOfTotalWindowsApps = base.Columns["NumberOfTotalWindowsApps"];
                this.columnNumberOfSendSocialMedia = base.Columns["NumberOfSendSocialMedia"];
                this.columnNumberOfErrorSocialMedia = base.Columns["NumberOfErrorSocialMedia"];
                this.columnNumberOfTotalSocialMedia = base.Columns["NumberOfTotalSocialMedia"];
            }
            private void InitClass() {
                this.columnId = new global::System.Data.DataColumn("Id", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnId);
                // New alerts get the keys -1, -2, -3 and so on until the store assigns its own.
                this.columnId.AutoIncrement = true;
                this.columnId.AutoIncrementSeed = -1;
                this.columnId.AutoIncrementStep = -1;
                this.columnId.AllowDBNull = false;
                this.columnMessageId = new global::System.Data.DataColumn("MessageId", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMessageId);
                // MessageId is required. A new row must have it set before being added, or
                // NoNullAllowedException is thrown.
                this.columnMessageId.AllowDBNull = false;
                this.columnMessageId.MaxLength = 255;
                this.columnStatus = new global::System.Data.DataColumn("Status", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnStatus);
                this.columnStatus.MaxLength = 50;
                this.columnDate_Time_Start = new global::System.Data.DataColumn("Date_Time_Start", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDate_Time_Start);
                this.columnDate_Time_Stop = new global::System.Data.DataColumn("Date_Time_Stop", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDate_Time_Stop);
                // XmlSource, OutputEmail, OutputSms, OutputSmartphone and GisInformation have no
                // length limit.
                this.columnXmlSource = new global::System.Data.DataColumn("XmlSource", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnXmlSource);
                this.columnDomainId = new global::System.Data.DataColumn("DomainId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDomainId);
                this.columnProgram = new global::System.Data.DataColumn("Program", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnProgram);
                this.columnProgram.MaxLength = 50;
                this.columnOutputEmail = new global::System.Data.DataColumn("OutputEmail", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnOutputEmail);
                this.columnOutputSms = new global::System.Data.DataColumn("OutputSms", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnOutputSms);
                this.columnOutputSmartphone = new global::System.Data.DataColumn("OutputSmartphone", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnOutputSmartphone);
                this.columnGisInformation = new global::System.Data.DataColumn("GisInformation", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGisInformation);
                this.columnSmsAccountId = new global::System.Data.DataColumn("SmsAccountId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSmsAccountId);
                this.columnSmsAccountFrom = new global::System.Data.DataColumn("SmsAccountFrom", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSmsAccountFrom);
                this.columnSmsAccountFrom.MaxLength = 255;
                // The e-mail and SMS counters accept DBNull but have no IsNull helper, unlike the
                // other channels' counters. Test IsNull with the column before reading them.
                this.columnNumberOfSendEmails = new global::System.Data.DataColumn("NumberOfSendEmails", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNumberOfSendEmails);
                this.columnNumberOfErrorEmails = new global::System.Data.DataColumn("NumberOfErrorEmails", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNumberOfErrorEmails);
                this.columnNumberOfTotalEmails = new global::System.Data.DataColumn("NumberOfTotalEmails", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNumberOfTotalEmails);
                this.columnNumberOfSendSmses = new global::System.Data.DataColumn("NumberOfSendSmses", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNumberOfSendSmses);
                this.columnNumberOfErrorSmses = new global::System.Data.DataColumn("NumberOfErrorSmses", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNumberOfErrorSmses);
                this.columnNumberOfTotalSmses = new global::System.Data.DataColumn("NumberOfTotalSmses", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNumberOfTotalSmses);
                this.columnNumberOfSendIphones = new global::System.Data.DataColumn("NumberOfSendIphones", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNumberOfSendIphones);
                this.columnNumberOfErrorIphones = new global::System.Data.DataColumn("NumberOfErrorIphones", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNumberOfErrorIphones);
                this.columnNumberOfTotalIphones = new global::System.Data.DataColumn("NumberOfTotalIphones", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNumberOfTotalIphones);
                this.columnNumberOfSendAndroids = new global::System.Data.DataColumn("NumberOfSendAndroids", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNumberOfSendAndroids);
                this.columnNumberOfErrorAndroids = new global::System.Data.DataColumn("NumberOfErrorAndroids", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNumberOfErrorAndroids);
                this.columnNumberOfTotalAndroids = new global::System.Data.DataColumn("NumberOfTotalAndroids", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNumberOfTotalAndroids);
                this.columnNumberOfSendWindowsPhones = new global::System.Data.DataColumn("NumberOfSendWindowsPhones", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNumberOfSendWindowsPhones);
                this.columnNumberOfErrorWindowsPhones = new global::System.Data.DataColumn("NumberOfErrorWindowsPhones", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNumberOfErrorWindowsPhones);
                this.columnNumberOfTotalWindowsPhones = new global::System.Data.DataColumn("NumberOfTotalWindowsPhones", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNumberOfTotalWindowsPhones);
                this.columnNumberOfSendWindowsApps = new global::System.Data.DataColumn("NumberOfSendWindowsApps", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNumberOfSendWindowsApps);
                this.columnNumberOfErrorWindowsApps = new global::System.Data.DataColumn("NumberOfErrorWindowsApps", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNumberOfErrorWindowsApps);
                this.columnNumberOfTotalWindowsApps = new global::System.Data.DataColumn("NumberOfTotalWindowsApps", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNumberOfTotalWindowsApps);
                this.columnNumberOfSendSocialMedia = new global::System.Data.DataColumn("NumberOfSendSocialMedia", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNumberOfSendSocialMedia);
                this.columnNumberOfErrorSocialMedia = new global::System.Data.DataColumn("NumberOfErrorSocialMedia", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNumberOfErrorSocialMedia);
                this.columnNumberOfTotalSocialMedia = new global::System.Data.DataColumn("NumberOfTotalSocialMedia", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNumberOfTotalSocialMedia);
                // Id is the primary key of Alerts.
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnId}, true));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new AlertsRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(AlertsRow); }
        }

        public partial class AlertsRow : global::System.Data.DataRow {
            private AlertsDataTable tableAlerts;
            internal AlertsRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableAlerts = ((AlertsDataTable)(this.Table));
            }
            public int Id {
                get {
                    try {
                        return ((int)(this[this.tableAlerts.IdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Id' in table 'Alerts' is DBNull.", e);
                    }
                }
                set { this[this.tableAlerts.IdColumn] = value; }
            }
            /// <summary>
            /// MessageId forbids DBNull, so null is returned only for a row whose MessageId was
            /// never set.
            /// </summary>
            public string MessageId {
                get {
                    if (this.IsMessageIdNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableAlerts.MessageIdColumn]));
                }
                set { this[this.tableAlerts.MessageIdColumn] = value; }
            }
            public string Status {
                get {
                    if (this.IsStatusNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableAlerts.StatusColumn]));
                }
                set { this[this.tableAlerts.StatusColumn] = value; }
            }
            /// <summary>
            /// Check IsDate_Time_StartNull first. An alert without a start time throws
            /// StrongTypingException here.
            /// </summary>
            public global::System.DateTime Date_Time_Start {
                get {
                    try {
                        return ((global::System.DateTime)(this[this.tableAlerts.Date_Time_StartColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Date_Time_Start' in table 'Alerts' is DBNull.", e);
                    }
                }
                set { this[this.tableAlerts.Date_Time_StartColumn] = value; }
            }
            /// <summary>
            /// Check IsDate_Time_StopNull first, because an alert with no stop time throws when
            /// this is read.
            /// </summary>
            public global::System.DateTime Date_Time_Stop {
                get {
                    try {
                        return ((global::System.DateTime)(this[this.tableAlerts.Date_Time_StopColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Date_Time_Stop' in table 'Alerts' is DBNull.", e);
                    }
                }
                set { this[this.tableAlerts.Date_Time_StopColumn] = value; }
            }
            public string XmlSource {
                get {
                    if (this.IsXmlSourceNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableAlerts.XmlSourceColumn]));
                }
                set { this[this.tableAlerts.XmlSourceColumn] = value; }
            }
            /// <summary>
            /// DomainId accepts DBNull without an IsNull helper. Test IsNull with DomainIdColumn
            /// before reading.
            /// </summary>
            public int DomainId {
                get {
                    try {
                        return ((int)(this[this.tableAlerts.DomainIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'DomainId' in table 'Alerts' is DBNull.", e);
                    }
                }
                set { this[this.tableAlerts.DomainIdColumn] = value; }
            }
            public string Program {
                get {
                    if (this.IsProgramNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableAlerts.ProgramColumn]));
                }
                set { this[this.tableAlerts.ProgramColumn] = value; }
            }
            public string OutputEmail {
                get {
                    if (this.IsOutputEmailNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableAlerts.OutputEmailColumn]));
                }
                set { this[this.tableAlerts.OutputEmailColumn] = value; }
            }
            public string OutputSms {
                get {
                    if (this.IsOutputSmsNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableAlerts.OutputSmsColumn]));
                }
                set { this[this.tableAlerts.OutputSmsColumn] = value; }
            }
            public string OutputSmartphone {
                get {
                    if (this.IsOutputSmartphoneNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableAlerts.OutputSmartphoneColumn]));
                }
                set { this[this.tableAlerts.OutputSmartphoneColumn] = value; }
            }
            public string GisInformation {
                get {
                    if (this.IsGisInformationNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableAlerts.GisInformationColumn]));
                }
                set { this[this.tableAlerts.GisInformationColumn] = value; }
            }
            /// <summary>
            /// SmsAccountId may be DBNull, so check IsSmsAccountIdNull before reading.
            /// </summary>
            public int SmsAccountId {
                get {
                    try {
                        return ((int)(this[this.tableAlerts.SmsAccountIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'SmsAccountId' in table 'Alerts' is DBNull.", e);
                    }
                }
                set { this[this.tableAlerts.SmsAccountIdColumn] = value; }
            }
            public string SmsAccountFrom {
                get {
                    if (this.IsSmsAccountFromNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableAlerts.SmsAccountFromColumn]));
                }
                set { this[this.tableAlerts.SmsAccountFromColumn] = value; }
            }
            /// <summary>
            /// The counters throw on DBNull instead of reading as 0, so a row created without them
            /// must have them set before they are read.
            /// </summary>
            public int NumberOfSendEmails {
                get {
                    try {
                        return ((int)(this[this.tableAlerts.NumberOfSendEmailsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'NumberOfSendEmails' in table 'Alerts' is DBNull.", e);
                    }
                }
                set { this[this.tableAlerts.NumberOfSendEmailsColumn] = value; }
            }
            public int NumberOfErrorEmails {
                get {
                    try {
                        return ((int)(this[this.tableAlerts.NumberOfErrorEmailsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'NumberOfErrorEmails' in table 'Alerts' is DBNull.", e);
                    }
                }
                set { this[this.tableAlerts.NumberOfErrorEmailsColumn] = value; }
            }
            public int NumberOfTotalEmails {
                get {
                    try {
                        return ((int)(this[this.tableAlerts.NumberOfTotalEmailsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'NumberOfTotalEmails' in table 'Alerts' is DBNull.", e);
                    }
                }
                set { this[this.tableAlerts.NumberOfTotalEmailsColumn] = value; }
            }
            public int NumberOfSendSmses {
                get {
                    try {
                        return ((int)(this[this.tableAlerts.NumberOfSendSmsesColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'NumberOfSendSmses' in table 'Alerts' is DBNull.", e);
                    }
                }
                set { this[this.tableAlerts.NumberOfSendSmsesColumn] = value; }
            }
            public int NumberOfErrorSmses {
                get {
                    try {
                        return ((int)(this[this.tableAlerts.NumberOfErrorSmsesColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'NumberOfErrorSmses' in table 'Alerts' is DBNull.", e);
                    }
                }
                set { this[this.tableAlerts.NumberOfErrorSmsesColumn] = value; }
            }
            public int NumberOfTotalSmses {
                get {
                    try {
                        return ((int)(this[this.tableAlerts.NumberOfTotalSmsesColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'NumberOfTotalSmses' in table 'Alerts' is DBNull.", e);
                    }
                }
                set { this[this.tableAlerts.NumberOfTotalSmsesColumn] = value; }
            }
            public int NumberOfSendIphones {
                get {
                    try {
                        return ((int)(this[this.tableAlerts.NumberOfSendIphonesColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'NumberOfSendIphones' in table 'Alerts' is DBNull.", e);
                    }
                }
                set { this[this.tableAlerts.NumberOfSendIphonesColumn] = value; }
            }
            public int NumberOfErrorIphones {
                get {
                    try {
                        return ((int)(this[this.tableAlerts.NumberOfErrorIphonesColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'NumberOfErrorIphones' in table 'Alerts' is DBNull.", e);
                    }
                }
                set { this[this.tableAlerts.NumberOfErrorIphonesColumn] = value; }
            }
            public int NumberOfTotalIphones {
                get {
                    try {
                        return ((int)(this[this.tableAlerts.NumberOfTotalIphonesColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'NumberOfTotalIphones' in table 'Alerts' is DBNull.", e);
                    }
                }
                set { this[this.tableAlerts.NumberOfTotalIphonesColumn] = value; }
            }
            public int NumberOfSendAndroids {
                get {
                    try {
                        return ((int)(this[this.tableAlerts.NumberOfSendAndroidsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'NumberOfSendAndroids' in table 'Alerts' is DBNull.", e);
                    }
                }
                set { this[this.tableAlerts.NumberOfSendAndroidsColumn] = value; }
            }
            public int NumberOfErrorAndroids {
                get {
                    try {
                        return ((int)(this[this.tableAlerts.NumberOfErrorAndroidsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'NumberOfErrorAndroids' in table 'Alerts' is DBNull.", e);
                    }
                }
                set { this[this.tableAlerts.NumberOfErrorAndroidsColumn] = value; }
            }
            public int NumberOfTotalAndroids {
                get {
                    try {
                        return ((int)(this[this.tableAlerts.NumberOfTotalAndroidsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'NumberOfTotalAndroids' in table 'Alerts' is DBNull.", e);
                    }
                }
                set { this[this.tableAlerts.NumberOfTotalAndroidsColumn] = value; }
            }
            public int NumberOfSendWindowsPhones {
                get {
                    try {
                        return ((int)(this[this.tableAlerts.NumberOfSendWindowsPhonesColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'NumberOfSendWindowsPhones' in table 'Alerts' is DBNull.", e);
                    }
                }
                set { this[this.tableAlerts.NumberOfSendWindowsPhonesColumn] = value; }
            }
            public int NumberOfErrorWindowsPhones {
                get {
                    try {
                        return ((int)(this[this.tableAlerts.NumberOfErrorWindowsPhonesColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'NumberOfErrorWindowsPhones' in table 'Alerts' is DBNull.", e);
                    }
                }
                set { this[this.tableAlerts.NumberOfErrorWindowsPhonesColumn] = value; }
            }
            public int NumberOfTotalWindowsPhones {
                get {
                    try {
                        return ((int)(this[this.tableAlerts.NumberOfTotalWindowsPhonesColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'NumberOfTotalWindowsPhones' in table 'Alerts' is DBNull.", e);
                    }
                }
                set { this[this.tableAlerts.NumberOfTotalWindowsPhonesColumn] = value; }
            }
            public int NumberOfSendWindowsApps {
                get {
                    try {
                        return ((int)(this[this.tableAlerts.NumberOfSendWindowsAppsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'NumberOfSendWindowsApps' in table 'Alerts' is DBNull.", e);
                    }
                }
                set { this[this.tableAlerts.NumberOfSendWindowsAppsColumn] = value; }
            }
            public int NumberOfErrorWindowsApps {
                get {
                    try {
                        return ((int)(this[this.tableAlerts.NumberOfErrorWindowsAppsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'NumberOfErrorWindowsApps' in table 'Alerts' is DBNull.", e);
                    }
                }
                set { this[this.tableAlerts.NumberOfErrorWindowsAppsColumn] = value; }
            }
            public int NumberOfTotalWindowsApps {
                get {
                    try {
                        return ((int)(this[this.tableAlerts.NumberOfTotalWindowsAppsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'NumberOfTotalWindowsApps' in table 'Alerts' is DBNull.", e);
                    }
                }
                set { this[this.tableAlerts.NumberOfTotalWindowsAppsColumn] = value; }
            }
            public int NumberOfSendSocialMedia {
                get {
                    try {
                        return ((int)(this[this.tableAlerts.NumberOfSendSocialMediaColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'NumberOfSendSocialMedia' in table 'Alerts' is DBNull.", e);
                    }
                }
                set { this[this.tableAlerts.NumberOfSendSocialMediaColumn] = value; }
            }
            public int NumberOfErrorSocialMedia {
                get {
                    try {
                        return ((int)(this[this.tableAlerts.NumberOfErrorSocialMediaColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'NumberOfErrorSocialMedia' in table 'Alerts' is DBNull.", e);
                    }
                }
                set { this[this.tableAlerts.NumberOfErrorSocialMediaColumn] = value; }
            }
            public int NumberOfTotalSocialMedia {
                get {
                    try {
                        return ((int)(this[this.tableAlerts.NumberOfTotalSocialMediaColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'NumberOfTotalSocialMedia' in table 'Alerts' is DBNull.", e);
                    }
                }
                set { this[this.tableAlerts.NumberOfTotalSocialMediaColumn] = value; }
            }
            public bool IsMessageIdNull() { return this.IsNull(this.tableAlerts.MessageIdColumn); }
            public bool IsStatusNull() { return this.IsNull(this.tableAlerts.StatusColumn); }
            public bool IsDate_Time_StartNull() { return this.IsNull(this.tableAlerts.Date_Time_StartColumn); }
            public bool IsDate_Time_StopNull() { return this.IsNull(this.tableAlerts.Date_Time_StopColumn); }
            public bool IsXmlSourceNull() { return this.IsNull(this.tableAlerts.XmlSourceColumn); }
            public bool IsProgramNull() { return this.IsNull(this.tableAlerts.ProgramColumn); }
            public bool IsOutputEmailNull() { return this.IsNull(this.tableAlerts.OutputEmailColumn); }
            public bool IsOutputSmsNull() { return this.IsNull(this.tableAlerts.OutputSmsColumn); }
            public bool IsOutputSmartphoneNull() { return this.IsNull(this.tableAlerts.OutputSmartphoneColumn); }
            public bool IsGisInformationNull() { return this.IsNull(this.tableAlerts.GisInformationColumn); }
            public bool IsSmsAccountIdNull() { return this.IsNull(this.tableAlerts.SmsAccountIdColumn); }
            public bool IsSmsAccountFromNull() { return this.IsNull(this.tableAlerts.SmsAccountFromColumn); }
            /// <summary>
            /// IsNull helpers exist only for the smartphone and social media counters.
            /// </summary>
            public bool IsNumberOfSendIphonesNull() { return this.IsNull(this.tableAlerts.NumberOfSendIphonesColumn); }
            public bool IsNumberOfErrorIphonesNull() { return this.IsNull(this.tableAlerts.NumberOfErrorIphonesColumn); }
            public bool IsNumberOfTotalIphonesNull() { return this.IsNull(this.tableAlerts.NumberOfTotalIphonesColumn); }
            public bool IsNumberOfSendAndroidsNull() { return this.IsNull(this.tableAlerts.NumberOfSendAndroidsColumn); }
            public bool IsNumberOfErrorAndroidsNull() { return this.IsNull(this.tableAlerts.NumberOfErrorAndroidsColumn); }
            public bool IsNumberOfTotalAndroidsNull() { return this.IsNull(this.tableAlerts.NumberOfTotalAndroidsColumn); }
            public bool IsNumberOfSendWindowsPhonesNull() { return this.IsNull(this.tableAlerts.NumberOfSendWindowsPhonesColumn); }
            public bool IsNumberOfErrorWindowsPhonesNull() { return this.IsNull(this.tableAlerts.NumberOfErrorWindowsPhonesColumn); }
            public bool IsNumberOfTotalWindowsPhonesNull() { return this.IsNull(this.tableAlerts.NumberOfTotalWindowsPhonesColumn); }
            public bool IsNumberOfSendWindowsAppsNull() { return this.IsNull(this.tableAlerts.NumberOfSendWindowsAppsColumn); }
            public bool IsNumberOfErrorWindowsAppsNull() { return this.IsNull(this.tableAlerts.NumberOfErrorWindowsAppsColumn); }
            public bool IsNumberOfTotalWindowsAppsNull() { return this.IsNull(this.tableAlerts.NumberOfTotalWindowsAppsColumn); }
            public bool IsNumberOfSendSocialMediaNull() { return this.IsNull(this.tableAlerts.NumberOfSendSocialMediaColumn); }
            public bool IsNumberOfErrorSocialMediaNull() { return this.IsNull(this.tableAlerts.NumberOfErrorSocialMediaColumn); }
            public bool IsNumberOfTotalSocialMediaNull() { return this.IsNull(this.tableAlerts.NumberOfTotalSocialMediaColumn); }
        }

        [global::System.Serializable()]
        public partial class EventsDataTable : global::System.Data.TypedTableBase<EventsRow> {
            /// <summary>
            /// In Events, AlertId is a string of up to 255 characters, while ASETask and
            /// ActiveOutput hold AlertId as int. Matching against them needs a conversion, for
            /// example 42 against "42".
            /// </summary>
            private global::System.Data.DataColumn columnId;
            private global::System.Data.DataColumn columnAlertId;
            private global::System.Data.DataColumn columnKind;
            private global::System.Data.DataColumn columnDescription;
            private global::System.Data.DataColumn columnDateTimeEvent;
            public EventsDataTable() {
                this.TableName = "Events";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only naming and locale settings.
            /// </summary>
            internal EventsDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn IdColumn { get { return this.columnId; } }
            public global::System.Data.DataColumn AlertIdColumn { get { return this.columnAlertId; } }
            public global::System.Data.DataColumn KindColumn { get { return this.columnKind; } }
            public global::System.Data.DataColumn DescriptionColumn { get { return this.columnDescription; } }
            public global::System.Data.DataColumn DateTimeEventColumn { get { return this.columnDateTimeEvent; } }
            /// <summary>
            /// The column fields are rebound to the clone's own columns.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                EventsDataTable cln = ((EventsDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new EventsDataTable(); }
            internal void InitVars() {
                this.columnId = base.Columns["Id"];
                this.columnAlertId = base.Columns["AlertId"];
                this.columnKind = base.Columns["Kind"];
                this.columnDescription = base.Columns["Description"];
                this.columnDateTimeEvent = base.Columns["DateTimeEvent"];
            }
            private void InitClass() {
                this.columnId = new global::System.Data.DataColumn("Id", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnId);
                // New events are numbered -1, -2, -3 and so on.
                this.columnId.AutoIncrement = true;
                this.columnId.AutoIncrementSeed = -1;
                this.columnId.AutoIncrementStep = -1;
                this.columnId.AllowDBNull = false;
                this.columnAlertId = new global::System.Data.DataColumn("AlertId", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAlertId);
                this.columnAlertId.MaxLength = 255;
                // Kind is capped at 255 characters, and Description has no limit.
                this.columnKind = new global::System.Data.DataColumn("Kind", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnKind);
                this.columnKind.MaxLength = 255;
                this.columnDescription = new global::System.Data.DataColumn("Description", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDescription);
                this.columnDateTimeEvent = new global::System.Data.DataColumn("DateTimeEvent", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDateTimeEvent);
                // Id is the primary key of Events.
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnId}, true));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new EventsRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(EventsRow); }
        }

        public partial class EventsRow : global::System.Data.DataRow {
            private EventsDataTable tableEvents;
            internal EventsRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableEvents = ((EventsDataTable)(this.Table));
            }
            public int Id {
                get {
                    try {
                        return ((int)(this[this.tableEvents.IdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Id' in table 'Events' is DBNull.", e);
                    }
                }
                set { this[this.tableEvents.IdColumn] = value; }
            }
            public string AlertId {
                get {
                    if (this.IsAlertIdNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableEvents.AlertIdColumn]));
                }
                set { this[this.tableEvents.AlertIdColumn] = value; }
            }
            public string Kind {
                get {
                    if (this.IsKindNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableEvents.KindColumn]));
                }
                set { this[this.tableEvents.KindColumn] = value; }
            }
            public string Description {
                get {
                    if (this.IsDescriptionNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableEvents.DescriptionColumn]));
                }
                set { this[this.tableEvents.DescriptionColumn] = value; }
            }
            /// <summary>
            /// Check IsDateTimeEventNull first, because an event without a time throws
            /// StrongTypingException.
            /// </summary>
            public global::System.DateTime DateTimeEvent {
                get {
                    try {
                        return ((global::System.DateTime)(this[this.tableEvents.DateTimeEventColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'DateTimeEvent' in table 'Events' is DBNull.", e);
                    }
                }
                set { this[this.tableEvents.DateTimeEventColumn] = value; }
            }
            public bool IsAlertIdNull() { return this.IsNull(this.tableEvents.AlertIdColumn); }
            public bool IsKindNull() { return this.IsNull(this.tableEvents.KindColumn); }
            public bool IsDescriptionNull() { return this.IsNull(this.tableEvents.DescriptionColumn); }
            public bool IsDateTimeEventNull() { return this.IsNull(this.tableEvents.DateTimeEventColumn); }
        }

        [global::System.Serializable()]
        public partial class SmsAccountsDataTable : global::System.Data.TypedTableBase<SmsAccountsRow> {
            /// <summary>
            /// SmsAccounts: Provider, MaximumNumberOfSms, Alias and DomainId accept DBNull without
            /// IsNull helpers. AccountParameters has no length limit. The other text columns are
            /// capped at 255.
            /// </summary>
            private global::System.Data.DataColumn columnId;
            private global::System.Data.DataColumn columnAccountName;
            private global::System.Data.DataColumn columnProvider;
            private global::System.Data.DataColumn columnAccountUserName;
            private global::System.Data.DataColumn columnAccountPassword;
            private global::System.Data.DataColumn columnAccountFrom;
            private global::System.Data.DataColumn columnAccountParameters;
            private global::System.Data.DataColumn columnMaximumNumberOfSms;
            private global::System.Data.DataColumn columnAlias;
            private global::System.Data.DataColumn columnDomainId;
            public SmsAccountsDataTable() {
                this.TableName = "SmsAccounts";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only naming and locale settings.
            /// </summary>
            internal SmsAccountsDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn IdColumn { get { return this.columnId; } }
            public global::System.Data.DataColumn AccountNameColumn { get { return this.columnAccountName; } }
            public global::System.Data.DataColumn ProviderColumn { get { return this.columnProvider; } }
            public global::System.Data.DataColumn AccountUserNameColumn { get { return this.columnAccountUserName; } }
            public global::System.Data.DataColumn AccountPasswordColumn { get { return this.columnAccountPassword; } }
            public global::System.Data.DataColumn AccountFromColumn { get { return this.columnAccountFrom; } }
            public global::System.Data.DataColumn AccountParametersColumn { get { return this.columnAccountParameters; } }
            public global::System.Data.DataColumn MaximumNumberOfSmsColumn { get { return this.columnMaximumNumberOfSms; } }
            public global::System.Data.DataColumn AliasColumn { get { return this.columnAlias; } }
            public global::System.Data.DataColumn DomainIdColumn { get { return this.columnDomainId; } }
            /// <summary>
            /// InitVars rebinds the fields to the clone's columns.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                SmsAccountsDataTable cln = ((SmsAccountsDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new SmsAccountsDataTable(); }
            internal void InitVars() {
                this.columnId = base.Columns["Id"];
                this.columnAccountName = base.Columns["AccountName"];
                this.columnProvider = base.Columns["Provider"];
                this.columnAccountUserName = base.Columns["AccountUserName"];
                this.columnAccountPassword = base.Columns["AccountPassword"];
                this.columnAccountFrom = base.Columns["AccountFrom"];
                this.columnAccountParameters = base.Columns["AccountParameters"];
                this.columnMaximumNumberOfSms = base.Columns["MaximumNumberOfSms"];
                this.columnAlias = base.Columns["Alias"];
                this.columnDomainId = base.Columns["DomainId"];
            }
            private void InitClass() {
                this.columnId = new global::System.Data.DataColumn("Id", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnId);
                // New accounts get the keys -1, -2, -3 and so on.
                this.columnId.AutoIncrement = true;
                this.columnId.AutoIncrementSeed = -1;
                this.columnId.AutoIncrementStep = -1;
                this.columnId.AllowDBNull = false;
                this.columnAccountName = new global::System.Data.DataColumn("AccountName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAccountName);
                this.columnAccountName.MaxLength = 255;
                this.columnProvider = new global::System.Data.DataColumn("Provider", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnProvider);
                this.columnAccountUserName = new global::System.Data.DataColumn("AccountUserName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAccountUserName);
                this.columnAccountUserName.MaxLength = 255;
                this.columnAccountPassword = new global::System.Data.DataColumn("AccountPassword", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAccountPassword);
                this.columnAccountPassword.MaxLength = 255;
                this.columnAccountFrom = new global::System.Data.DataColumn("AccountFrom", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAccountFrom);
                this.columnAccountFrom.MaxLength = 255;
                this.columnAccountParameters = new global::System.Data.DataColumn("AccountParameters", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAccountParameters);
                // No bound is enforced on MaximumNumberOfSms, so 0 and negative numbers are stored
                // as given.
                this.columnMaximumNumberOfSms = new global::System.Data.DataColumn("MaximumNumberOfSms", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMaximumNumberOfSms);
                this.columnAlias = new global::System.Data.DataColumn("Alias", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAlias);
                this.columnDomainId = new global::System.Data.DataColumn("DomainId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDomainId);
                // Id is the primary key of SmsAccounts.
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnId}, true));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new SmsAccountsRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(SmsAccountsRow); }
        }

        public partial class SmsAccountsRow : global::System.Data.DataRow {
            private SmsAccountsDataTable tableSmsAccounts;
            internal SmsAccountsRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableSmsAccounts = ((SmsAccountsDataTable)(this.Table));
            }
            public int Id {
                get {
                    try {
                        return ((int)(this[this.tableSmsAccounts.IdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Id' in table 'SmsAccounts' is DBNull.", e);
                    }
                }
                set { this[this.tableSmsAccounts.IdColumn] = value; }
            }
            public string AccountName {
                get {
                    if (this.IsAccountNameNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmsAccounts.AccountNameColumn]));
                }
                set { this[this.tableSmsAccounts.AccountNameColumn] = value; }
            }
            /// <summary>
            /// An unset Provider throws StrongTypingException. Test IsNull with ProviderColumn
            /// first.
            /// </summary>
            public int Provider {
                get {
                    try {
                        return ((int)(this[this.tableSmsAccounts.ProviderColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Provider' in table 'SmsAccounts' is DBNull.", e);
                    }
                }
                set { this[this.tableSmsAccounts.ProviderColumn] = value; }
            }
            public string AccountUserName {
                get {
                    if (this.IsAccountUserNameNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmsAccounts.AccountUserNameColumn]));
                }
                set { this[this.tableSmsAccounts.AccountUserNameColumn] = value; }
            }
            public string AccountPassword {
                get {
                    if (this.IsAccountPasswordNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmsAccounts.AccountPasswordColumn]));
                }
                set { this[this.tableSmsAccounts.AccountPasswordColumn] = value; }
            }
            public string AccountFrom {
                get {
                    if (this.IsAccountFromNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmsAccounts.AccountFromColumn]));
                }
                set { this[this.tableSmsAccounts.AccountFromColumn] = value; }
            }
            public string AccountParameters {
                get {
                    if (this.IsAccountParametersNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmsAccounts.AccountParametersColumn]));
                }
                set { this[this.tableSmsAccounts.AccountParametersColumn] = value; }
            }
            /// <summary>
            /// An unset maximum throws rather than reading as 0.
            /// </summary>
            public int MaximumNumberOfSms {
                get {
                    try {
                        return ((int)(this[this.tableSmsAccounts.MaximumNumberOfSmsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'MaximumNumberOfSms' in table 'SmsAccounts' is DBNull.", e);
                    }
                }
                set { this[this.tableSmsAccounts.MaximumNumberOfSmsColumn] = value; }
            }
            public int Alias {
                get {
                    try {
                        return ((int)(this[this.tableSmsAccounts.AliasColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Alias' in table 'SmsAccounts' is DBNull.", e);
                    }
                }
                set { this[this.tableSmsAccounts.AliasColumn] = value; }
            }
            public int DomainId {
                get {
                    try {
                        return ((int)(this[this.tableSmsAccounts.DomainIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'DomainId' in table 'SmsAccounts' is DBNull.", e);
                    }
                }
                set { this[this.tableSmsAccounts.DomainIdColumn] = value; }
            }
            public bool IsAccountNameNull() { return this.IsNull(this.tableSmsAccounts.AccountNameColumn); }
            public bool IsAccountUserNameNull() { return this.IsNull(this.tableSmsAccounts.AccountUserNameColumn); }
            public bool IsAccountPasswordNull() { return this.IsNull(this.tableSmsAccounts.AccountPasswordColumn); }
            public bool IsAccountFromNull() { return this.IsNull(this.tableSmsAccounts.AccountFromColumn); }
            public bool IsAccountParametersNull() { return this.IsNull(this.tableSmsAccounts.AccountParametersColumn); }
        }

        [global::System.Serializable()]
        public partial class SmsLoggingDataTable : global::System.Data.TypedTableBase<SmsLoggingRow> {
            /// <summary>
            /// SmsLogging: GroupAlias and Date_Time accept DBNull, but only UrlInfo has an IsNull
            /// helper. UrlInfo has no length limit.
            /// </summary>
            private global::System.Data.DataColumn columnId;
            private global::System.Data.DataColumn columnGroupAlias;
            private global::System.Data.DataColumn columnUrlInfo;
            private global::System.Data.DataColumn columnDate_Time;
            public SmsLoggingDataTable() {
                this.TableName = "SmsLogging";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only naming and locale settings.
            /// </summary>
            internal SmsLoggingDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn IdColumn { get { return this.columnId; } }
            public global::System.Data.DataColumn GroupAliasColumn { get { return this.columnGroupAlias; } }
            public global::System.Data.DataColumn UrlInfoColumn { get { return this.columnUrlInfo; } }
            public global::System.Data.DataColumn Date_TimeColumn { get { return this.columnDate_Time; } }
            /// <summary>
            /// The fields are rebound to the clone's own columns.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                SmsLoggingDataTable cln = ((SmsLoggingDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new SmsLoggingDataTable(); }
            internal void InitVars() {
                this.columnId = base.Columns["Id"];
                this.columnGroupAlias = base.Columns["GroupAlias"];
                this.columnUrlInfo = base.Columns["UrlInfo"];
                this.columnDate_Time = base.Columns["Date_Time"];
            }
            private void InitClass() {
                this.columnId = new global::System.Data.DataColumn("Id", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnId);
                // New log rows are numbered -1, -2, -3 and so on.
                this.columnId.AutoIncrement = true;
                this.columnId.AutoIncrementSeed = -1;
                this.columnId.AutoIncrementStep = -1;
                this.columnId.AllowDBNull = false;
                this.columnGroupAlias = new global::System.Data.DataColumn("GroupAlias", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGroupAlias);
                this.columnUrlInfo = new global::System.Data.DataColumn("UrlInfo", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUrlInfo);
                this.columnDate_Time = new global::System.Data.DataColumn("Date_Time", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDate_Time);
                // Id is the primary key of SmsLogging.
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnId}, true));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new SmsLoggingRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(SmsLoggingRow); }
        }

        public partial class SmsLoggingRow : global::System.Data.DataRow {
            private SmsLoggingDataTable tableSmsLogging;
            internal SmsLoggingRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableSmsLogging = ((SmsLoggingDataTable)(this.Table));
            }
            public int Id {
                get {
                    try {
                        return ((int)(this[this.tableSmsLogging.IdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Id' in table 'SmsLogging' is DBNull.", e);
                    }
                }
                set { this[this.tableSmsLogging.IdColumn] = value; }
            }
            /// <summary>
            /// An unset GroupAlias throws StrongTypingException. Test IsNull with GroupAliasColumn
            /// first.
            /// </summary>
            public int GroupAlias {
                get {
                    try {
                        return ((int)(this[this.tableSmsLogging.GroupAliasColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'GroupAlias' in table 'SmsLogging' is DBNull.", e);
                    }
                }
                set { this[this.tableSmsLogging.GroupAliasColumn] = value; }
            }
            public string UrlInfo {
                get {
                    if (this.IsUrlInfoNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmsLogging.UrlInfoColumn]));
                }
                set { this[this.tableSmsLogging.UrlInfoColumn] = value; }
            }
            /// <summary>
            /// Reading an unset Date_Time throws StrongTypingException, and there is no IsNull
            /// helper for it.
            /// </summary>
            public global::System.DateTime Date_Time {
                get {
                    try {
                        return ((global::System.DateTime)(this[this.tableSmsLogging.Date_TimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Date_Time' in table 'SmsLogging' is DBNull.", e);
                    }
                }
                set { this[this.tableSmsLogging.Date_TimeColumn] = value; }
            }
            public bool IsUrlInfoNull() { return this.IsNull(this.tableSmsLogging.UrlInfoColumn); }
        }

        [global::System.Serializable()]
        public partial class EmailConfirmationsDataTable : global::System.Data.TypedTableBase<EmailConfirmationsRow> {
            /// <summary>
            /// EmailConfirmations has the same columns as Emails, minus UniqueIdentifier_ and plus
            /// EmailGuid and Date_Time.
            /// </summary>
            private global::System.Data.DataColumn columnID;
            private global::System.Data.DataColumn columnGroupId;
            private global::System.Data.DataColumn columnEmailAddress;
            private global::System.Data.DataColumn columnUserId;
            private global::System.Data.DataColumn columnDescription;
            private global::System.Data.DataColumn columnLatitude;
            private global::System.Data.DataColumn columnLongitude;
            private global::System.Data.DataColumn columnCountryCode;
            private global::System.Data.DataColumn columnLanguageCode;
            private global::System.Data.DataColumn columnEmailGuid;
            private global::System.Data.DataColumn columnDate_Time;
            public EmailConfirmationsDataTable() {
                this.TableName = "EmailConfirmations";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only naming and locale settings.
            /// </summary>
            internal EmailConfirmationsDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn IDColumn { get { return this.columnID; } }
            public global::System.Data.DataColumn GroupIdColumn { get { return this.columnGroupId; } }
            public global::System.Data.DataColumn EmailAddressColumn { get { return this.columnEmailAddress; } }
            public global::System.Data.DataColumn UserIdColumn { get { return this.columnUserId; } }
            public global::System.Data.DataColumn DescriptionColumn { get { return this.columnDescription; } }
            public global::System.Data.DataColumn LatitudeColumn { get { return this.columnLatitude; } }
            public global::System.Data.DataColumn LongitudeColumn { get { return this.columnLongitude; } }
            public global::System.Data.DataColumn CountryCodeColumn { get { return this.columnCountryCode; } }
            public global::System.Data.DataColumn LanguageCodeColumn { get { return this.columnLanguageCode; } }
            public global::System.Data.DataColumn EmailGuidColumn { get { return this.columnEmailGuid; } }
            public global::System.Data.DataColumn Date_TimeColumn { get { return this.columnDate_Time; } }
            /// <summary>
            /// InitVars rebinds every column field to the clone.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                EmailConfirmationsDataTable cln = ((EmailConfirmationsDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new EmailConfirmationsDataTable(); }
            internal void InitVars() {
                this.columnID = base.Columns["ID"];
                this.columnGroupId = base.Columns["GroupId"];
                this.columnEmailAddress = base.Columns["EmailAddress"];
                this.columnUserId = base.Columns["UserId"];
                this.columnDescription = base.Columns["Description"];
                this.columnLatitude = base.Columns["Latitude"];
                this.columnLongitude = base.Columns["Longitude"];
                this.columnCountryCode = base.Columns["CountryCode"];
                this.columnLanguageCode = base.Columns["LanguageCode"];
                this.columnEmailGuid = base.Columns["EmailGuid"];
                this.columnDate_Time = base.Columns["Date_Time"];
            }
            private void InitClass() {
                this.columnID = new global::System.Data.DataColumn("ID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnID);
                // New rows are numbered -1, -2, -3 and so on.
                this.columnID.AutoIncrement = true;
                this.columnID.AutoIncrementSeed = -1;
                this.columnID.AutoIncrementStep = -1;
                this.columnID.AllowDBNull = false;
                this.columnGroupId = new global::System.Data.DataColumn("GroupId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGroupId);
                this.columnGroupId.AllowDBNull = false;
                this.columnEmailAddress = new global::System.Data.DataColumn("EmailAddress", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEmailAddress);
                // EmailAddress is required and capped at 255 characters, as in Emails.
                this.columnEmailAddress.AllowDBNull = false;
                this.columnEmailAddress.MaxLength = 255;
                this.columnUserId = new global::System.Data.DataColumn("UserId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserId);
                this.columnDescription = new global::System.Data.DataColumn("Description", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDescription);
                this.columnLatitude = new global::System.Data.DataColumn("Latitude", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLatitude);
                this.columnLongitude = new global::System.Data.DataColumn("Longitude", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLongitude);
                this.columnCountryCode = new global::System.Data.DataColumn("CountryCode", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCountryCode);
                this.columnCountryCode.MaxLength = 10;
                this.columnLanguageCode = new global::System.Data.DataColumn("LanguageCode", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLanguageCode);
                this.columnLanguageCode.MaxLength = 10;
                this.columnEmailGuid = new global::System.Data.DataColumn("EmailGuid", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEmailGuid);
                // A GUID in its usual text form has 32 hex digits plus 4 hyphens, 36 characters in
                // all, which fits within this limit of 50.
                this.columnEmailGuid.MaxLength = 50;
                this.columnDate_Time = new global::System.Data.DataColumn("Date_Time", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDate_Time);
                // ID is the primary key of EmailConfirmations.
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnID}, true));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new EmailConfirmationsRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(EmailConfirmationsRow); }
        }

        public partial class EmailConfirmationsRow : global::System.Data.DataRow {
            private EmailConfirmationsDataTable tableEmailConfirmations;
            internal EmailConfirmationsRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableEmailConfirmations = ((EmailConfirmationsDataTable)(this.Table));
            }
            public int ID {
                get {
                    try {
                        return ((int)(this[this.tableEmailConfirmations.IDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'ID' in table 'EmailConfirmations' is DBNull.", e);
                    }
                }
                set { this[this.tableEmailConfirmations.IDColumn] = value; }
            }
            public int GroupId {
                get {
                    try {
                        return ((int)(this[this.tableEmailConfirmations.GroupIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'GroupId' in table 'EmailConfirmations' is DBNull.", e);
                    }
                }
                set { this[this.tableEmailConfirmations.GroupIdColumn] = value; }
            }
            public string EmailAddress {
                get {
                    if (this.IsEmailAddressNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableEmailConfirmations.EmailAddressColumn]));
                }
                set { this[this.tableEmailConfirmations.EmailAddressColumn] = value; }
            }
            /// <summary>
            /// UserId accepts DBNull without an IsNull helper.
            /// </summary>
            public int UserId {
                get {
                    try {
                        return ((int)(this[this.tableEmailConfirmations.UserIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'UserId' in table 'EmailConfirmations' is DBNull.", e);
                    }
                }
                set { this[this.tableEmailConfirmations.UserIdColumn] = value; }
            }
            public string Description {
                get {
                    if (this.IsDescriptionNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableEmailConfirmations.DescriptionColumn]));
                }
                set { this[this.tableEmailConfirmations.DescriptionColumn] = value; }
            }
            /// <summary>
            /// Check IsLatitudeNull and IsLongitudeNull first, because unset coordinates throw.
            /// </summary>
            public double Latitude {
                get {
                    try {
                        return ((double)(this[this.tableEmailConfirmations.LatitudeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Latitude' in table 'EmailConfirmations' is DBNull.", e);
                    }
                }
                set { this[this.tableEmailConfirmations.LatitudeColumn] = value; }
            }
            public double Longitude {
                get {
                    try {
                        return ((double)(this[this.tableEmailConfirmations.LongitudeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Longitude' in table 'EmailConfirmations' is DBNull.", e);
                    }
                }
                set { this[this.tableEmailConfirmations.LongitudeColumn] = value; }
            }
            public string CountryCode {
                get {
                    if (this.IsCountryCodeNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableEmailConfirmations.CountryCodeColumn]));
                }
                set { this[this.tableEmailConfirmations.CountryCodeColumn] = value; }
            }
            public string LanguageCode {
                get {
                    if (this.IsLanguageCodeNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableEmailConfirmations.LanguageCodeColumn]));
                }
                set { this[this.tableEmailConfirmations.LanguageCodeColumn] = value; }
            }
            public string EmailGuid {
                get {
                    if (this.IsEmailGuidNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableEmailConfirmations.EmailGuidColumn]));
                }
                set { this[this.tableEmailConfirmations.EmailGuidColumn] = value; }
            }
            /// <summary>
            /// Date_Time has no IsNull helper. Test IsNull with Date_TimeColumn, because an unset
            /// value throws.
            /// </summary>
            public global::System.DateTime Date_Time {
                get {
                    try {
                        return ((global::System.DateTime)(this[this.tableEmailConfirmations.Date_TimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Date_Time' in table 'EmailConfirmations' is DBNull.", e);
                    }
                }
                set { this[this.tableEmailConfirmations.Date_TimeColumn] = value; }
            }
            public bool IsEmailAddressNull() { return this.IsNull(this.tableEmailConfirmations.EmailAddressColumn); }
            public bool IsDescriptionNull() { return this.IsNull(this.tableEmailConfirmations.DescriptionColumn); }
            public bool IsLatitudeNull() { return this.IsNull(this.tableEmailConfirmations.LatitudeColumn); }
            public bool IsLongitudeNull() { return this.IsNull(this.tableEmailConfirmations.LongitudeColumn); }
            public bool IsCountryCodeNull() { return this.IsNull(this.tableEmailConfirmations.CountryCodeColumn); }
            public bool IsLanguageCodeNull() { return this.IsNull(this.tableEmailConfirmations.LanguageCodeColumn); }
            public bool IsEmailGuidNull() { return this.IsNull(this.tableEmailConfirmations.EmailGuidColumn); }
        }

        [global::System.Serializable()]
        public partial class SmsConfirmationsDataTable : global::System.Data.TypedTableBase<SmsConfirmationsRow> {
            /// <summary>
            /// Unlike the other contact tables, this one has no ID column, no key and no
            /// constraint. Duplicate rows are accepted and Rows.Find is unavailable.
            /// </summary>
            private global::System.Data.DataColumn columnGroupId;
            private global::System.Data.DataColumn columnGSMNumber;
            private global::System.Data.DataColumn columnUserId;
            private global::System.Data.DataColumn columnDescription;
            private global::System.Data.DataColumn columnLatitude;
            private global::System.Data.DataColumn columnLongitude;
            private global::System.Data.DataColumn columnCountryCode;
            private global::System.Data.DataColumn columnLanguageCode;
            private global::System.Data.DataColumn columnKeyword;
            private global::System.Data.DataColumn columnDate_Time;
            public SmsConfirmationsDataTable() {
                this.TableName = "SmsConfirmations";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only naming and locale settings.
            /// </summary>
            internal SmsConfirmationsDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn GroupIdColumn { get { return this.columnGroupId; } }
            public global::System.Data.DataColumn GSMNumberColumn { get { return this.columnGSMNumber; } }
            public global::System.Data.DataColumn UserIdColumn { get { return this.columnUserId; } }
            public global::System.Data.DataColumn DescriptionColumn { get { return this.columnDescription; } }
            public global::System.Data.DataColumn LatitudeColumn { get { return this.columnLatitude; } }
            public global::System.Data.DataColumn LongitudeColumn { get { return this.columnLongitude; } }
            public global::System.Data.DataColumn CountryCodeColumn { get { return this.columnCountryCode; } }
            public global::System.Data.DataColumn LanguageCodeColumn { get { return this.columnLanguageCode; } }
            public global::System.Data.DataColumn KeywordColumn { get { return this.columnKeyword; } }
            public global::System.Data.DataColumn Date_TimeColumn { get { return this.columnDate_Time; } }
            /// <summary>
            /// The fields are rebound to the clone's own columns.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                SmsConfirmationsDataTable cln = ((SmsConfirmationsDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new SmsConfirmationsDataTable(); }
            internal void InitVars() {
                this.columnGroupId = base.Columns["GroupId"];
                this.columnGSMNumber = base.Columns["GSMNumber"];
                this.columnUserId = base.Columns["UserId"];
                this.columnDescription = base.Columns["Description"];
                this.columnLatitude = base.Columns["Latitude"];
                this.columnLongitude = base.Columns["Longitude"];
                this.columnCountryCode = base.Columns["CountryCode"];
                this.columnLanguageCode = base.Columns["LanguageCode"];
                this.columnKeyword = base.Columns["Keyword"];
                this.columnDate_Time = base.Columns["Date_Time"];
            }
            private void InitClass() {
                this.columnGroupId = new global::System.Data.DataColumn("GroupId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGroupId);
                this.columnGroupId.AllowDBNull = false;
                this.columnGSMNumber = new global::System.Data.DataColumn("GSMNumber", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGSMNumber);
                // GSMNumber is required and capped at 50 characters, as in Sms.
                this.columnGSMNumber.AllowDBNull = false;
                this.columnGSMNumber.MaxLength = 50;
                this.columnUserId = new global::System.Data.DataColumn("UserId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserId);
                this.columnDescription = new global::System.Data.DataColumn("Description", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDescription);
                this.columnLatitude = new global::System.Data.DataColumn("Latitude", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLatitude);
                this.columnLongitude = new global::System.Data.DataColumn("Longitude", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLongitude);
                this.columnCountryCode = new global::System.Data.DataColumn("CountryCode", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCountryCode);
                this.columnCountryCode.MaxLength = 10;
                this.columnLanguageCode = new global::System.Data.DataColumn("LanguageCode", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLanguageCode);
                this.columnLanguageCode.MaxLength = 10;
                this.columnKeyword = new global::System.Data.DataColumn("Keyword", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnKeyword);
                // Keyword is capped at 50 characters.
                this.columnKeyword.MaxLength = 50;
                this.columnDate_Time = new global::System.Data.DataColumn("Date_Time", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDate_Time);
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new SmsConfirmationsRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(SmsConfirmationsRow); }
        }

        public partial class SmsConfirmationsRow : global::System.Data.DataRow {
            private SmsConfirmationsDataTable tableSmsConfirmations;
            internal SmsConfirmationsRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableSmsConfirmations = ((SmsConfirmationsDataTable)(this.Table));
            }
            public int GroupId {
                get {
                    try {
                        return ((int)(this[this.tableSmsConfirmations.GroupIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'GroupId' in table 'SmsConfirmations' is DBNull.", e);
                    }
                }
                set { this[this.tableSmsConfirmations.GroupIdColumn] = value; }
            }
            public string GSMNumber {
                get {
                    if (this.IsGSMNumberNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmsConfirmations.GSMNumberColumn]));
                }
                set { this[this.tableSmsConfirmations.GSMNumberColumn] = value; }
            }
            /// <summary>
            /// UserId accepts DBNull without an IsNull helper.
            /// </summary>
            public int UserId {
                get {
                    try {
                        return ((int)(this[this.tableSmsConfirmations.UserIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'UserId' in table 'SmsConfirmations' is DBNull.", e);
                    }
                }
                set { this[this.tableSmsConfirmations.UserIdColumn] = value; }
            }
            public string Description {
                get {
                    if (this.IsDescriptionNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmsConfirmations.DescriptionColumn]));
                }
                set { this[this.tableSmsConfirmations.DescriptionColumn] = value; }
            }
            /// <summary>
            /// Check IsLatitudeNull and IsLongitudeNull before reading.
            /// </summary>
            public double Latitude {
                get {
                    try {
                        return ((double)(this[this.tableSmsConfirmations.LatitudeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Latitude' in table 'SmsConfirmations' is DBNull.", e);
                    }
                }
                set { this[this.tableSmsConfirmations.LatitudeColumn] = value; }
            }
            public double Longitude {
                get {
                    try {
                        return ((double)(this[this.tableSmsConfirmations.LongitudeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Longitude' in table 'SmsConfirmations' is DBNull.", e);
                    }
                }
                set { this[this.tableSmsConfirmations.LongitudeColumn] = value; }
            }
            public string CountryCode {
                get {
                    if (this.IsCountryCodeNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmsConfirmations.CountryCodeColumn]));
                }
                set { this[this.tableSmsConfirmations.CountryCodeColumn] = value; }
            }
            public string LanguageCode {
                get {
                    if (this.IsLanguageCodeNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmsConfirmations.LanguageCodeColumn]));
                }
                set { this[this.tableSmsConfirmations.LanguageCodeColumn] = value; }
            }
            public string Keyword {
                get {
                    if (this.IsKeywordNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmsConfirmations.KeywordColumn]));
                }
                set { this[this.tableSmsConfirmations.KeywordColumn] = value; }
            }
            /// <summary>
            /// Date_Time has no IsNull helper, so an unset value throws StrongTypingException.
            /// </summary>
            public global::System.DateTime Date_Time {
                get {
                    try {
                        return ((global::System.DateTime)(this[this.tableSmsConfirmations.Date_TimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Date_Time' in table 'SmsConfirmations' is DBNull.", e);
                    }
                }
                set { this[this.tableSmsConfirmations.Date_TimeColumn] = value; }
            }
            public bool IsGSMNumberNull() { return this.IsNull(this.tableSmsConfirmations.GSMNumberColumn); }
            public bool IsDescriptionNull() { return this.IsNull(this.tableSmsConfirmations.DescriptionColumn); }
            public bool IsLatitudeNull() { return this.IsNull(this.tableSmsConfirmations.LatitudeColumn); }
            public bool IsLongitudeNull() { return this.IsNull(this.tableSmsConfirmations.LongitudeColumn); }
            public bool IsCountryCodeNull() { return this.IsNull(this.tableSmsConfirmations.CountryCodeColumn); }
            public bool IsLanguageCodeNull() { return this.IsNull(this.tableSmsConfirmations.LanguageCodeColumn); }
            public bool IsKeywordNull() { return this.IsNull(this.tableSmsConfirmations.KeywordColumn); }
        }

        [global::System.Serializable()]
        public partial class ASEConfigurationDataTable : global::System.Data.TypedTableBase<ASEConfigurationRow> {
            /// <summary>
            /// Configuration values grouped by section. ConfigKey and ConfigSection are capped at
            /// 255, and ConfigValue has no limit. Nothing here makes a key unique within its
            /// section, so the same pair can occur in several rows.
            /// </summary>
            private global::System.Data.DataColumn columnId;
            private global::System.Data.DataColumn columnConfigKey;
            private global::System.Data.DataColumn columnConfigValue;
            private global::System.Data.DataColumn columnConfigSection;
            public ASEConfigurationDataTable() {
                this.TableName = "ASEConfiguration";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only naming and locale settings.
            /// </summary>
            internal ASEConfigurationDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn IdColumn { get { return this.columnId; } }
            public global::System.Data.DataColumn ConfigKeyColumn { get { return this.columnConfigKey; } }
            public global::System.Data.DataColumn ConfigValueColumn { get { return this.columnConfigValue; } }
            public global::System.Data.DataColumn ConfigSectionColumn { get { return this.columnConfigSection; } }
            /// <summary>
            /// InitVars rebinds the fields to the clone.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                ASEConfigurationDataTable cln = ((ASEConfigurationDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new ASEConfigurationDataTable(); }
            internal void InitVars() {
                this.columnId = base.Columns["Id"];
                this.columnConfigKey = base.Columns["ConfigKey"];
                this.columnConfigValue = base.Columns["ConfigValue"];
                this.columnConfigSection = base.Columns["ConfigSection"];
            }
            private void InitClass() {
                this.columnId = new global::System.Data.DataColumn("Id", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnId);
                // New entries are numbered -1, -2, -3 and so on.
                this.columnId.AutoIncrement = true;
                this.columnId.AutoIncrementSeed = -1;
                this.columnId.AutoIncrementStep = -1;
                this.columnId.AllowDBNull = false;
                this.columnConfigKey = new global::System.Data.DataColumn("ConfigKey", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnConfigKey);
                this.columnConfigKey.MaxLength = 255;
                this.columnConfigValue = new global::System.Data.DataColumn("ConfigValue", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnConfigValue);
                this.columnConfigSection = new global::System.Data.DataColumn("ConfigSection", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnConfigSection);
                this.columnConfigSection.MaxLength = 255;
                // The primary key is Id, not the key and section pair.
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnId}, true));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new ASEConfigurationRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(ASEConfigurationRow); }
        }

        public partial class ASEConfigurationRow : global::System.Data.DataRow {
            private ASEConfigurationDataTable tableASEConfiguration;
            internal ASEConfigurationRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableASEConfiguration = ((ASEConfigurationDataTable)(this.Table));
            }
            public int Id {
                get {
                    try {
                        return ((int)(this[this.tableASEConfiguration.IdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Id' in table 'ASEConfiguration' is DBNull.", e);
                    }
                }
                set { this[this.tableASEConfiguration.IdColumn] = value; }
            }
            /// <summary>
            /// All three text properties return null for DBNull.
            /// </summary>
            public string ConfigKey {
                get {
                    if (this.IsConfigKeyNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableASEConfiguration.ConfigKeyColumn]));
                }
                set { this[this.tableASEConfiguration.ConfigKeyColumn] = value; }
            }
            public string ConfigValue {
                get {
                    if (this.IsConfigValueNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableASEConfiguration.ConfigValueColumn]));
                }
                set { this[this.tableASEConfiguration.ConfigValueColumn] = value; }
            }
            public string ConfigSection {
                get {
                    if (this.IsConfigSectionNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableASEConfiguration.ConfigSectionColumn]));
                }
                set { this[this.tableASEConfiguration.ConfigSectionColumn] = value; }
            }
            public bool IsConfigKeyNull() { return this.IsNull(this.tableASEConfiguration.ConfigKeyColumn); }
            public bool IsConfigValueNull() { return this.IsNull(this.tableASEConfiguration.ConfigValueColumn); }
            public bool IsConfigSectionNull() { return this.IsNull(this.tableASEConfiguration.ConfigSectionColumn); }
        }

        [global::System.Serializable()]
        public partial class ASETaskDataTable : global::System.Data.TypedTableBase<ASETaskRow> {
            /// <summary>
            /// In ASETask, AlertId is an int and is required. Status and Task are capped at 50, and
            /// ServerName and ServerConnection at 255.
            /// </summary>
            private global::System.Data.DataColumn columnId;
            private global::System.Data.DataColumn columnAlertId;
            private global::System.Data.DataColumn columnServerName;
            private global::System.Data.DataColumn columnServerConnection;
            private global::System.Data.DataColumn columnStatus;
            private global::System.Data.DataColumn columnTask;
            public ASETaskDataTable() {
                this.TableName = "ASETask";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only naming and locale settings.
            /// </summary>
            internal ASETaskDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn IdColumn { get { return this.columnId; } }
            public global::System.Data.DataColumn AlertIdColumn { get { return this.columnAlertId; } }
            public global::System.Data.DataColumn ServerNameColumn { get { return this.columnServerName; } }
            public global::System.Data.DataColumn ServerConnectionColumn { get { return this.columnServerConnection; } }
            public global::System.Data.DataColumn StatusColumn { get { return this.columnStatus; } }
            public global::System.Data.DataColumn TaskColumn { get { return this.columnTask; } }
            /// <summary>
            /// The fields are rebound to the clone's own columns.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                ASETaskDataTable cln = ((ASETaskDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new ASETaskDataTable(); }
            internal void InitVars() {
                this.columnId = base.Columns["Id"];
                this.columnAlertId = base.Columns["AlertId"];
                this.columnServerName = base.Columns["ServerName"];
                this.columnServerConnection = base.Columns["ServerConnection"];
                this.columnStatus = base.Columns["Status"];
                this.columnTask = base.Columns["Task"];
            }
            private void InitClass() {
                this.columnId = new global::System.Data.DataColumn("Id", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnId);
                // New tasks get the keys -1, -2, -3 and so on.
                this.columnId.AutoIncrement = true;
                this.columnId.AutoIncrementSeed = -1;
                this.columnId.AutoIncrementStep = -1;
                this.columnId.AllowDBNull = false;
                this.columnAlertId = new global::System.Data.DataColumn("AlertId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAlertId);
                // AlertId is required, so a row added without it throws NoNullAllowedException.
                this.columnAlertId.AllowDBNull = false;
                this.columnServerName = new global::System.Data.DataColumn("ServerName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnServerName);
                this.columnServerName.MaxLength = 255;
                this.columnServerConnection = new global::System.Data.DataColumn("ServerConnection", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnServerConnection);
                this.columnServerConnection.MaxLength = 255;
                this.columnStatus = new global::System.Data.DataColumn("Status", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnStatus);
                this.columnStatus.MaxLength = 50;
                this.columnTask = new global::System.Data.DataColumn("Task", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTask);
                this.columnTask.MaxLength = 50;
                // Id is the primary key of ASETask.
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnId}, true));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new ASETaskRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(ASETaskRow); }
        }

        public partial class ASETaskRow : global::System.Data.DataRow {
            private ASETaskDataTable tableASETask;
            internal ASETaskRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableASETask = ((ASETaskDataTable)(this.Table));
            }
            public int Id {
                get {
                    try {
                        return ((int)(this[this.tableASETask.IdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Id' in table 'ASETask' is DBNull.", e);
                    }
                }
                set { this[this.tableASETask.IdColumn] = value; }
            }
            public int AlertId {
                get {
                    try {
                        return ((int)(this[this.tableASETask.AlertIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'AlertId' in table 'ASETask' is DBNull.", e);
                    }
                }
                set { this[this.tableASETask.AlertIdColumn] = value; }
            }
            public string ServerName {
                get {
                    if (this.IsServerNameNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableASETask.ServerNameColumn]));
                }
                set { this[this.tableASETask.ServerNameColumn] = value; }
            }
            public string ServerConnection {
                get {
                    if (this.IsServerConnectionNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableASETask.ServerConnectionColumn]));
                }
                set { this[this.tableASETask.ServerConnectionColumn] = value; }
            }
            public string Status {
                get {
                    if (this.IsStatusNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableASETask.StatusColumn]));
                }
                set { this[this.tableASETask.StatusColumn] = value; }
            }
            public string Task {
                get {
                    if (this.IsTaskNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableASETask.TaskColumn]));
                }
                set { this[this.tableASETask.TaskColumn] = value; }
            }
            /// <summary>
            /// AlertId forbids DBNull, so this helper returns true only for a row whose AlertId was
            /// not yet set.
            /// </summary>
            public bool IsAlertIdNull() { return this.IsNull(this.tableASETask.AlertIdColumn); }
            public bool IsServerNameNull() { return this.IsNull(this.tableASETask.ServerNameColumn); }
            public bool IsServerConnectionNull() { return this.IsNull(this.tableASETask.ServerConnectionColumn); }
            public bool IsStatusNull() { return this.IsNull(this.tableASETask.StatusColumn); }
            public bool IsTaskNull() { return this.IsNull(this.tableASETask.TaskColumn); }
        }

        [global::System.Serializable()]
        public partial class ActiveOutputDataTable : global::System.Data.TypedTableBase<ActiveOutputRow> {
            /// <summary>
            /// ActiveOutput has no key, so the same AlertId, Kind and KindId combination may appear
            /// more than once. KindId and AseId accept DBNull without IsNull helpers.
            /// </summary>
            private global::System.Data.DataColumn columnAlertId;
            private global::System.Data.DataColumn columnKind;
            private global::System.Data.DataColumn columnKindId;
            private global::System.Data.DataColumn columnAseId;
            public ActiveOutputDataTable() {
                this.TableName = "ActiveOutput";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only naming and locale settings.
            /// </summary>
            internal ActiveOutputDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn AlertIdColumn { get { return this.columnAlertId; } }
            public global::System.Data.DataColumn KindColumn { get { return this.columnKind; } }
            public global::System.Data.DataColumn KindIdColumn { get { return this.columnKindId; } }
            public global::System.Data.DataColumn AseIdColumn { get { return this.columnAseId; } }
            /// <summary>
            /// InitVars rebinds the four fields to the clone.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                ActiveOutputDataTable cln = ((ActiveOutputDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new ActiveOutputDataTable(); }
            internal void InitVars() {
                this.columnAlertId = base.Columns["AlertId"];
                this.columnKind = base.Columns["Kind"];
                this.columnKindId = base.Columns["KindId"];
                this.columnAseId = base.Columns["AseId"];
            }
            private void InitClass() {
                this.columnAlertId = new global::System.Data.DataColumn("AlertId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAlertId);
                // AlertId is required. Kind is capped at 50.
                this.columnAlertId.AllowDBNull = false;
                this.columnKind = new global::System.Data.DataColumn("Kind", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnKind);
                this.columnKind.MaxLength = 50;
                this.columnKindId = new global::System.Data.DataColumn("KindId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnKindId);
                this.columnAseId = new global::System.Data.DataColumn("AseId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAseId);
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new ActiveOutputRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(ActiveOutputRow); }
        }

        public partial class ActiveOutputRow : global::System.Data.DataRow {
            private ActiveOutputDataTable tableActiveOutput;
            internal ActiveOutputRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableActiveOutput = ((ActiveOutputDataTable)(this.Table));
            }
            public int AlertId {
                get {
                    try {
                        return ((int)(this[this.tableActiveOutput.AlertIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'AlertId' in table 'ActiveOutput' is DBNull.", e);
                    }
                }
                set { this[this.tableActiveOutput.AlertIdColumn] = value; }
            }
            public string Kind {
                get {
                    if (this.IsKindNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableActiveOutput.KindColumn]));
                }
                set { this[this.tableActiveOutput.KindColumn] = value; }
            }
            /// <summary>
            /// KindId and AseId throw StrongTypingException when unset. Test IsNull with the column
            /// first.
            /// </summary>
            public int KindId {
                get {
                    try {
                        return ((int)(this[this.tableActiveOutput.KindIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'KindId' in table 'ActiveOutput' is DBNull.", e);
                    }
                }
                set { this[this.tableActiveOutput.KindIdColumn] = value; }
            }
            public int AseId {
                get {
                    try {
                        return ((int)(this[this.tableActiveOutput.AseIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'AseId' in table 'ActiveOutput' is DBNull.", e);
                    }
                }
                set { this[this.tableActiveOutput.AseIdColumn] = value; }
            }
            public bool IsAlertIdNull() { return this.IsNull(this.tableActiveOutput.AlertIdColumn); }
            public bool IsKindNull() { return this.IsNull(this.tableActiveOutput.KindColumn); }
        }

        [global::System.Serializable()]
        public partial class DomainsDataTable : global::System.Data.TypedTableBase<DomainsRow> {
            /// <summary>
            /// In Domains, SmsAccountId has an IsNull helper, while MsgServerDomainId and
            /// DefaultDomainEmailSettingsId accept DBNull without one.
            /// </summary>
            private global::System.Data.DataColumn columnId;
            private global::System.Data.DataColumn columnMsgServerDomainId;
            private global::System.Data.DataColumn columnMsgServerDomainName;
            private global::System.Data.DataColumn columnSmsAccountId;
            private global::System.Data.DataColumn columnDefaultDomainEmailSettingsId;
            public DomainsDataTable() {
                this.TableName = "Domains";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only naming and locale settings.
            /// </summary>
            internal DomainsDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn IdColumn { get { return this.columnId; } }
            public global::System.Data.DataColumn MsgServerDomainIdColumn { get { return this.columnMsgServerDomainId; } }
            public global::System.Data.DataColumn MsgServerDomainNameColumn { get { return this.columnMsgServerDomainName; } }
            public global::System.Data.DataColumn SmsAccountIdColumn { get { return this.columnSmsAccountId; } }
            public global::System.Data.DataColumn DefaultDomainEmailSettingsIdColumn { get { return this.columnDefaultDomainEmailSettingsId; } }
            /// <summary>
            /// The fields are rebound to the clone's own columns.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                DomainsDataTable cln = ((DomainsDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new DomainsDataTable(); }
            internal void InitVars() {
                this.columnId = base.Columns["Id"];
                this.columnMsgServerDomainId = base.Columns["MsgServerDomainId"];
                this.columnMsgServerDomainName = base.Columns["MsgServerDomainName"];
                this.columnSmsAccountId = base.Columns["SmsAccountId"];
                this.columnDefaultDomainEmailSettingsId = base.Columns["DefaultDomainEmailSettingsId"];
            }
            private void InitClass() {
                this.columnId = new global::System.Data.DataColumn("Id", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnId);
                // New domains are numbered -1, -2, -3 and so on.
                this.columnId.AutoIncrement = true;
                this.columnId.AutoIncrementSeed = -1;
                this.columnId.AutoIncrementStep = -1;
                this.columnId.AllowDBNull = false;
                this.columnMsgServerDomainId = new global::System.Data.DataColumn("MsgServerDomainId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMsgServerDomainId);
                this.columnMsgServerDomainName = new global::System.Data.DataColumn("MsgServerDomainName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMsgServerDomainName);
                this.columnMsgServerDomainName.MaxLength = 255;
                this.columnSmsAccountId = new global::System.Data.DataColumn("SmsAccountId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSmsAccountId);
                this.columnDefaultDomainEmailSettingsId = new global::System.Data.DataColumn("DefaultDomainEmailSettingsId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDefaultDomainEmailSettingsId);
                // Id is the primary key of Domains.
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnId}, true));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new DomainsRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(DomainsRow); }
        }

        public partial class DomainsRow : global::System.Data.DataRow {
            private DomainsDataTable tableDomains;
            internal DomainsRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableDomains = ((DomainsDataTable)(this.Table));
            }
            public int Id {
                get {
                    try {
                        return ((int)(this[this.tableDomains.IdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Id' in table 'Domains' is DBNull.", e);
                    }
                }
                set { this[this.tableDomains.IdColumn] = value; }
            }
            /// <summary>
            /// An unset MsgServerDomainId throws StrongTypingException.
            /// </summary>
            public int MsgServerDomainId {
                get {
                    try {
                        return ((int)(this[this.tableDomains.MsgServerDomainIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'MsgServerDomainId' in table 'Domains' is DBNull.", e);
                    }
                }
                set { this[this.tableDomains.MsgServerDomainIdColumn] = value; }
            }
            public string MsgServerDomainName {
                get {
                    if (this.IsMsgServerDomainNameNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableDomains.MsgServerDomainNameColumn]));
                }
                set { this[this.tableDomains.MsgServerDomainNameColumn] = value; }
            }
            public int SmsAccountId {
                get {
                    try {
                        return ((int)(this[this.tableDomains.SmsAccountIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'SmsAccountId' in table 'Domains' is DBNull.", e);
                    }
                }
                set { this[this.tableDomains.SmsAccountIdColumn] = value; }
            }
            /// <summary>
            /// DefaultDomainEmailSettingsId has no IsNull helper. Test IsNull with its column
            /// first.
            /// </summary>
            public int DefaultDomainEmailSettingsId {
                get {
                    try {
                        return ((int)(this[this.tableDomains.DefaultDomainEmailSettingsIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'DefaultDomainEmailSettingsId' in table 'Domains' is DBNull.", e);
                    }
                }
                set { this[this.tableDomains.DefaultDomainEmailSettingsIdColumn] = value; }
            }
            public bool IsMsgServerDomainNameNull() { return this.IsNull(this.tableDomains.MsgServerDomainNameColumn); }
            public bool IsSmsAccountIdNull() { return this.IsNull(this.tableDomains.SmsAccountIdColumn); }
        }

        [global::System.Serializable()]
        public partial class TemplatesDataTable : global::System.Data.TypedTableBase<TemplatesRow> {
            /// <summary>
            /// In Templates, Identifier is an int separate from the auto-numbered Id. Path has no
            /// length limit, Kind is capped at 50 and the codes at 10.
            /// </summary>
            private global::System.Data.DataColumn columnId;
            private global::System.Data.DataColumn columnIdentifier;
            private global::System.Data.DataColumn columnPath;
            private global::System.Data.DataColumn columnKind;
            private global::System.Data.DataColumn columnCountryCode;
            private global::System.Data.DataColumn columnLanguageCode;
            public TemplatesDataTable() {
                this.TableName = "Templates";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only naming and locale settings.
            /// </summary>
            internal TemplatesDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn IdColumn { get { return this.columnId; } }
            public global::System.Data.DataColumn IdentifierColumn { get { return this.columnIdentifier; } }
            public global::System.Data.DataColumn PathColumn { get { return this.columnPath; } }
            public global::System.Data.DataColumn KindColumn { get { return this.columnKind; } }
            public global::System.Data.DataColumn CountryCodeColumn { get { return this.columnCountryCode; } }
            public global::System.Data.DataColumn LanguageCodeColumn { get { return this.columnLanguageCode; } }
            /// <summary>
            /// InitVars rebinds the fields to the clone.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                TemplatesDataTable cln = ((TemplatesDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new TemplatesDataTable(); }
            internal void InitVars() {
                this.columnId = base.Columns["Id"];
                this.columnIdentifier = base.Columns["Identifier"];
                this.columnPath = base.Columns["Path"];
                this.columnKind = base.Columns["Kind"];
                this.columnCountryCode = base.Columns["CountryCode"];
                this.columnLanguageCode = base.Columns["LanguageCode"];
            }
            private void InitClass() {
                this.columnId = new global::System.Data.DataColumn("Id", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnId);
                // New templates get the keys -1, -2, -3 and so on.
                this.columnId.AutoIncrement = true;
                this.columnId.AutoIncrementSeed = -1;
                this.columnId.AutoIncrementStep = -1;
                this.columnId.AllowDBNull = false;
                this.columnIdentifier = new global::System.Data.DataColumn("Identifier", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnIdentifier);
                this.columnPath = new global::System.Data.DataColumn("Path", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPath);
                this.columnKind = new global::System.Data.DataColumn("Kind", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnKind);
                this.columnKind.MaxLength = 50;
                this.columnCountryCode = new global::System.Data.DataColumn("CountryCode", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCountryCode);
                this.columnCountryCode.MaxLength = 10;
                this.columnLanguageCode = new global::System.Data.DataColumn("LanguageCode", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLanguageCode);
                this.columnLanguageCode.MaxLength = 10;
                // Only Id is unique, so nothing here stops two templates from sharing an
                // Identifier.
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnId}, true));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new TemplatesRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(TemplatesRow); }
        }

        public partial class TemplatesRow : global::System.Data.DataRow {
            private TemplatesDataTable tableTemplates;
            internal TemplatesRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableTemplates = ((TemplatesDataTable)(this.Table));
            }
            public int Id {
                get {
                    try {
                        return ((int)(this[this.tableTemplates.IdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Id' in table 'Templates' is DBNull.", e);
                    }
                }
                set { this[this.tableTemplates.IdColumn] = value; }
            }
            /// <summary>
            /// Identifier accepts DBNull without an IsNull helper, so an unset value throws
            /// StrongTypingException.
            /// </summary>
            public int Identifier {
                get {
                    try {
                        return ((int)(this[this.tableTemplates.IdentifierColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Identifier' in table 'Templates' is DBNull.", e);
                    }
                }
                set { this[this.tableTemplates.IdentifierColumn] = value; }
            }
            public string Path {
                get {
                    if (this.IsPathNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableTemplates.PathColumn]));
                }
                set { this[this.tableTemplates.PathColumn] = value; }
            }
            public string Kind {
                get {
                    if (this.IsKindNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableTemplates.KindColumn]));
                }
                set { this[this.tableTemplates.KindColumn] = value; }
            }
            public string CountryCode {
                get {
                    if (this.IsCountryCodeNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableTemplates.CountryCodeColumn]));
                }
                set { this[this.tableTemplates.CountryCodeColumn] = value; }
            }
            public string LanguageCode {
                get {
                    if (this.IsLanguageCodeNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableTemplates.LanguageCodeColumn]));
                }
                set { this[this.tableTemplates.LanguageCodeColumn] = value; }
            }
            public bool IsPathNull() { return this.IsNull(this.tableTemplates.PathColumn); }
            public bool IsKindNull() { return this.IsNull(this.tableTemplates.KindColumn); }
            public bool IsCountryCodeNull() { return this.IsNull(this.tableTemplates.CountryCodeColumn); }
            public bool IsLanguageCodeNull() { return this.IsNull(this.tableTemplates.LanguageCodeColumn); }
        }

        [global::System.Serializable()]
        public partial class KP_ASEServers_TemplatesDataTable : global::System.Data.TypedTableBase<KP_ASEServers_TemplatesRow> {
            /// <summary>
            /// This is a join table of server ids and template ids. Both are required. There is no
            /// key, so duplicate pairs are accepted and Rows.Find is unavailable.
            /// </summary>
            private global::System.Data.DataColumn columnServerNameId;
            private global::System.Data.DataColumn columnTemplateId;
            public KP_ASEServers_TemplatesDataTable() {
                this.TableName = "KP_ASEServers_Templates";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only naming and locale settings.
            /// </summary>
            internal KP_ASEServers_TemplatesDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn ServerNameIdColumn { get { return this.columnServerNameId; } }
            public global::System.Data.DataColumn TemplateIdColumn { get { return this.columnTemplateId; } }
            /// <summary>
            /// The two fields are rebound to the clone.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                KP_ASEServers_TemplatesDataTable cln = ((KP_ASEServers_TemplatesDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new KP_ASEServers_TemplatesDataTable(); }
            internal void InitVars() {
                this.columnServerNameId = base.Columns["ServerNameId"];
                this.columnTemplateId = base.Columns["TemplateId"];
            }
            private void InitClass() {
                this.columnServerNameId = new global::System.Data.DataColumn("ServerNameId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnServerNameId);
                this.columnServerNameId.AllowDBNull = false;
                this.columnTemplateId = new global::System.Data.DataColumn("TemplateId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTemplateId);
                this.columnTemplateId.AllowDBNull = false;
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new KP_ASEServers_TemplatesRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(KP_ASEServers_TemplatesRow); }
        }

        public partial class KP_ASEServers_TemplatesRow : global::System.Data.DataRow {
            private KP_ASEServers_TemplatesDataTable tableKP_ASEServers_Templates;
            internal KP_ASEServers_TemplatesRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableKP_ASEServers_Templates = ((KP_ASEServers_TemplatesDataTable)(this.Table));
            }
            /// <summary>
            /// Both ids throw if they are read before being set on a new row.
            /// </summary>
            public int ServerNameId {
                get {
                    try {
                        return ((int)(this[this.tableKP_ASEServers_Templates.ServerNameIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'ServerNameId' in table 'KP_ASEServers_Templates' is DBNull.", e);
                    }
                }
                set { this[this.tableKP_ASEServers_Templates.ServerNameIdColumn] = value; }
            }
            public int TemplateId {
                get {
                    try {
                        return ((int)(this[this.tableKP_ASEServers_Templates.TemplateIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'TemplateId' in table 'KP_ASEServers_Templates' is DBNull.", e);
                    }
                }
                set { this[this.tableKP_ASEServers_Templates.TemplateIdColumn] = value; }
            }
        }

        [global::System.Serializable()]
        public partial class ASEServersDataTable : global::System.Data.TypedTableBase<ASEServersRow> {
            /// <summary>
            /// In ASEServers, ServerPort accepts DBNull without an IsNull helper, and it has no
            /// range check here.
            /// </summary>
            private global::System.Data.DataColumn columnId;
            private global::System.Data.DataColumn columnServerName;
            private global::System.Data.DataColumn columnIpAddress;
            private global::System.Data.DataColumn columnServerPort;
            public ASEServersDataTable() {
                this.TableName = "ASEServers";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only naming and locale settings.
            /// </summary>
            internal ASEServersDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn IdColumn { get { return this.columnId; } }
            public global::System.Data.DataColumn ServerNameColumn { get { return this.columnServerName; } }
            public global::System.Data.DataColumn IpAddressColumn { get { return this.columnIpAddress; } }
            public global::System.Data.DataColumn ServerPortColumn { get { return this.columnServerPort; } }
            /// <summary>
            /// InitVars rebinds the fields to the clone.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                ASEServersDataTable cln = ((ASEServersDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new ASEServersDataTable(); }
            internal void InitVars() {
                this.columnId = base.Columns["Id"];
                this.columnServerName = base.Columns["ServerName"];
                this.columnIpAddress = base.Columns["IpAddress"];
                this.columnServerPort = base.Columns["ServerPort"];
            }
            private void InitClass() {
                this.columnId = new global::System.Data.DataColumn("Id", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnId);
                this.columnId.AutoIncrement = true;
                // New servers get the keys -1, -2, -3 and so on.
                this.columnId.AutoIncrementSeed = -1;
                this.columnId.AutoIncrementStep = -1;
                this.columnId.AllowDBNull = false;
                this.columnServerName = new global::System.Data.DataColumn("ServerName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnServerName);
                this.columnServerName.MaxLength = 255;
                // IpAddress is free text of up to 255 characters, and nothing here checks its
                // format.
                this.columnIpAddress = new global::System.Data.DataColumn("IpAddress", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnIpAddress);
                this.columnIpAddress.MaxLength = 255;
                this.columnServerPort = new global::System.Data.DataColumn("ServerPort", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnServerPort);
                // Id is the primary key of ASEServers.
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnId}, true));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new ASEServersRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(ASEServersRow); }
        }

        public partial class ASEServersRow : global::System.Data.DataRow {
            private ASEServersDataTable tableASEServers;
            internal ASEServersRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableASEServers = ((ASEServersDataTable)(this.Table));
            }
            public int Id {
                get {
                    try {
                        return ((int)(this[this.tableASEServers.IdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Id' in table 'ASEServers' is DBNull.", e);
                    }
                }
                set { this[this.tableASEServers.IdColumn] = value; }
            }
            public string ServerName {
                get {
                    if (this.IsServerNameNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableASEServers.ServerNameColumn]));
                }
                set { this[this.tableASEServers.ServerNameColumn] = value; }
            }
            public string IpAddress {
                get {
                    if (this.IsIpAddressNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableASEServers.IpAddressColumn]));
                }
                set { this[this.tableASEServers.IpAddressColumn] = value; }
            }
            /// <summary>
            /// An unset ServerPort throws StrongTypingException. Test IsNull with ServerPortColumn
            /// first.
            /// </summary>
            public int ServerPort {
                get {
                    try {
                        return ((int)(this[this.tableASEServers.ServerPortColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'ServerPort' in table 'ASEServers' is DBNull.", e);
                    }
                }
                set { this[this.tableASEServers.ServerPortColumn] = value; }
            }
            public bool IsServerNameNull() { return this.IsNull(this.tableASEServers.ServerNameColumn); }
            public bool IsIpAddressNull() { return this.IsNull(this.tableASEServers.IpAddressColumn); }
        }

        [global::System.Serializable()]
        public partial class MSServersDataTable : global::System.Data.TypedTableBase<MSServersRow> {
            /// <summary>
            /// In MSServers, Url has no length limit and Name is capped at 255.
            /// </summary>
            private global::System.Data.DataColumn columnId;
            private global::System.Data.DataColumn columnName;
            private global::System.Data.DataColumn columnUrl;
            public MSServersDataTable() {
                this.TableName = "MSServers";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only naming and locale settings.
            /// </summary>
            internal MSServersDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn IdColumn { get { return this.columnId; } }
            public global::System.Data.DataColumn NameColumn { get { return this.columnName; } }
            public global::System.Data.DataColumn UrlColumn { get { return this.columnUrl; } }
            /// <summary>
            /// The fields are rebound to the clone's own columns.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                MSServersDataTable cln = ((MSServersDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new MSServersDataTable(); }
            internal void InitVars() {
                this.columnId = base.Columns["Id"];
                this.columnName = base.Columns["Name"];
                this.columnUrl = base.Columns["Url"];
            }
            private void InitClass() {
                this.columnId = new global::System.Data.DataColumn("Id", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnId);
                this.columnId.AutoIncrement = true;
                // New rows are numbered -1, -2, -3 and so on.
                this.columnId.AutoIncrementSeed = -1;
                this.columnId.AutoIncrementStep = -1;
                this.columnId.AllowDBNull = false;
                this.columnName = new global::System.Data.DataColumn("Name", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnName);
                this.columnName.MaxLength = 255;
                this.columnUrl = new global::System.Data.DataColumn("Url", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUrl);
                // Id is the primary key of MSServers.
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnId}, true));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new MSServersRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(MSServersRow); }
        }

        public partial class MSServersRow : global::System.Data.DataRow {
            private MSServersDataTable tableMSServers;
            internal MSServersRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableMSServers = ((MSServersDataTable)(this.Table));
            }
            public int Id {
                get {
                    try {
                        return ((int)(this[this.tableMSServers.IdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Id' in table 'MSServers' is DBNull.", e);
                    }
                }
                set { this[this.tableMSServers.IdColumn] = value; }
            }
            public string Name {
                get {
                    if (this.IsNameNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableMSServers.NameColumn]));
                }
                set { this[this.tableMSServers.NameColumn] = value; }
            }
            public string Url {
                get {
                    if (this.IsUrlNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableMSServers.UrlColumn]));
                }
                set { this[this.tableMSServers.UrlColumn] = value; }
            }
            public bool IsNameNull() { return this.IsNull(this.tableMSServers.NameColumn); }
            public bool IsUrlNull() { return this.IsNull(this.tableMSServers.UrlColumn); }
        }

        [global::System.Serializable()]
        public partial class KP_ASEServers_MSServersDataTable : global::System.Data.TypedTableBase<KP_ASEServers_MSServersRow> {
            /// <summary>
            /// This join table has an optional ServerIndex. It has no key, so nothing here stops
            /// two rows from sharing the same index for one server.
            /// </summary>
            private global::System.Data.DataColumn columnServerNameId;
            private global::System.Data.DataColumn columnMSServerId;
            private global::System.Data.DataColumn columnServerIndex;
            public KP_ASEServers_MSServersDataTable() {
                this.TableName = "KP_ASEServers_MSServers";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only naming and locale settings.
            /// </summary>
            internal KP_ASEServers_MSServersDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn ServerNameIdColumn { get { return this.columnServerNameId; } }
            public global::System.Data.DataColumn MSServerIdColumn { get { return this.columnMSServerId; } }
            public global::System.Data.DataColumn ServerIndexColumn { get { return this.columnServerIndex; } }
            /// <summary>
            /// InitVars rebinds the three fields to the clone.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                KP_ASEServers_MSServersDataTable cln = ((KP_ASEServers_MSServersDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new KP_ASEServers_MSServersDataTable(); }
            internal void InitVars() {
                this.columnServerNameId = base.Columns["ServerNameId"];
                this.columnMSServerId = base.Columns["MSServerId"];
                this.columnServerIndex = base.Columns["ServerIndex"];
            }
            private void InitClass() {
                this.columnServerNameId = new global::System.Data.DataColumn("ServerNameId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnServerNameId);
                this.columnServerNameId.AllowDBNull = false;
                this.columnMSServerId = new global::System.Data.DataColumn("MSServerId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMSServerId);
                // Both ids are required, and ServerIndex may stay DBNull.
                this.columnMSServerId.AllowDBNull = false;
                this.columnServerIndex = new global::System.Data.DataColumn("ServerIndex", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnServerIndex);
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new KP_ASEServers_MSServersRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(KP_ASEServers_MSServersRow); }
        }

        public partial class KP_ASEServers_MSServersRow : global::System.Data.DataRow {
            private KP_ASEServers_MSServersDataTable tableKP_ASEServers_MSServers;
            internal KP_ASEServers_MSServersRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableKP_ASEServers_MSServers = ((KP_ASEServers_MSServersDataTable)(this.Table));
            }
            public int ServerNameId {
                get {
                    try {
                        return ((int)(this[this.tableKP_ASEServers_MSServers.ServerNameIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'ServerNameId' in table 'KP_ASEServers_MSServers' is DBNull.", e);
                    }
                }
                set { this[this.tableKP_ASEServers_MSServers.ServerNameIdColumn] = value; }
            }
            public int MSServerId {
                get {
                    try {
                        return ((int)(this[this.tableKP_ASEServers_MSServers.MSServerIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'MSServerId' in table 'KP_ASEServers_MSServers' is DBNull.", e);
                    }
                }
                set { this[this.tableKP_ASEServers_MSServers.MSServerIdColumn] = value; }
            }
            /// <summary>
            /// ServerIndex has no IsNull helper, so an unset index throws StrongTypingException.
            /// </summary>
            public int ServerIndex {
                get {
                    try {
                        return ((int)(this[this.tableKP_ASEServers_MSServers.ServerIndexColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'ServerIndex' in table 'KP_ASEServers_MSServers' is DBNull.", e);
                    }
                }
                set { this[this.tableKP_ASEServers_MSServers.ServerIndexColumn] = value; }
            }
        }

        [global::System.Serializable()]
        public partial class BackupASEServersDataTable : global::System.Data.TypedTableBase<BackupASEServersRow> {
            /// <summary>
            /// Pairs a server id with a backup server id, plus an optional ServerIndex. There is no
            /// key, so duplicate pairs are accepted.
            /// </summary>
            private global::System.Data.DataColumn columnServerNameId;
            private global::System.Data.DataColumn columnBackupServerNameId;
            private global::System.Data.DataColumn columnServerIndex;
            public BackupASEServersDataTable() {
                this.TableName = "BackupASEServers";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only naming and locale settings.
            /// </summary>
            internal BackupASEServersDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn ServerNameIdColumn { get { return this.columnServerNameId; } }
            public global::System.Data.DataColumn BackupServerNameIdColumn { get { return this.columnBackupServerNameId; } }
            public global::System.Data.DataColumn ServerIndexColumn { get { return this.columnServerIndex; } }
            /// <summary>
            /// The fields are rebound to the clone.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                BackupASEServersDataTable cln = ((BackupASEServersDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new BackupASEServersDataTable(); }
            internal void InitVars() {
                this.columnServerNameId = base.Columns["ServerNameId"];
                this.columnBackupServerNameId = base.Columns["BackupServerNameId"];
                this.columnServerIndex = base.Columns["ServerIndex"];
            }
            private void InitClass() {
                this.columnServerNameId = new global::System.Data.DataColumn("ServerNameId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnServerNameId);
                this.columnServerNameId.AllowDBNull = false;
                this.columnBackupServerNameId = new global::System.Data.DataColumn("BackupServerNameId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnBackupServerNameId);
                // Both server ids are required.
                this.columnBackupServerNameId.AllowDBNull = false;
                this.columnServerIndex = new global::System.Data.DataColumn("ServerIndex", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnServerIndex);
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new BackupASEServersRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(BackupASEServersRow); }
        }

        public partial class BackupASEServersRow : global::System.Data.DataRow {
            private BackupASEServersDataTable tableBackupASEServers;
            internal BackupASEServersRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableBackupASEServers = ((BackupASEServersDataTable)(this.Table));
            }
            public int ServerNameId {
                get {
                    try {
                        return ((int)(this[this.tableBackupASEServers.ServerNameIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'ServerNameId' in table 'BackupASEServers' is DBNull.", e);
                    }
                }
                set { this[this.tableBackupASEServers.ServerNameIdColumn] = value; }
            }
            public int BackupServerNameId {
                get {
                    try {
                        return ((int)(this[this.tableBackupASEServers.BackupServerNameIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'BackupServerNameId' in table 'BackupASEServers' is DBNull.", e);
                    }
                }
                set { this[this.tableBackupASEServers.BackupServerNameIdColumn] = value; }
            }
            /// <summary>
            /// ServerIndex has no IsNull helper. Test IsNull with ServerIndexColumn before reading.
            /// </summary>
            public int ServerIndex {
                get {
                    try {
                        return ((int)(this[this.tableBackupASEServers.ServerIndexColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'ServerIndex' in table 'BackupASEServers' is DBNull.", e);
                    }
                }
                set { this[this.tableBackupASEServers.ServerIndexColumn] = value; }
            }
        }

        [global::System.Serializable()]
        public partial class SmartphoneDataTable : global::System.Data.TypedTableBase<SmartphoneRow> {
            /// <summary>
            /// Smartphone holds devices. Latitude, Longitude and Radius are doubles. The identifier
            /// column here is SmartphoneUniqueIdentifier, not UniqueIdentifier_ as in Emails and
            /// Sms.
            /// </summary>
            private global::System.Data.DataColumn columnId;
            private global::System.Data.DataColumn columnLatitude;
            private global::System.Data.DataColumn columnLongitude;
            private global::System.Data.DataColumn columnRadius;
            private global::System.Data.DataColumn columnDescription;
            private global::System.Data.DataColumn columnCountryCode;
            private global::System.Data.DataColumn columnLanguageCode;
            private global::System.Data.DataColumn columnKind;
            private global::System.Data.DataColumn columnSmartphoneUniqueIdentifier;
            private global::System.Data.DataColumn columnDeviceId;
            private global::System.Data.DataColumn columnDeviceName;
            private global::System.Data.DataColumn columnAppId;
            private global::System.Data.DataColumn columnAppVersion;
            private global::System.Data.DataColumn columnPushId;
            private global::System.Data.DataColumn columnCreationDateTime;
            private global::System.Data.DataColumn columnLocationDateTime;
            private global::System.Data.DataColumn columnLastTimeUpdated;
            private global::System.Data.DataColumn columnNumberOfFails;
            private global::System.Data.DataColumn columnSmartphoneAppName;
            public SmartphoneDataTable() {
                this.TableName = "Smartphone";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only naming and locale settings.
            /// </summary>
            internal SmartphoneDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn IdColumn { get { return this.columnId; } }
            public global::System.Data.DataColumn LatitudeColumn { get { return this.columnLatitude; } }
            public global::System.Data.DataColumn LongitudeColumn { get { return this.columnLongitude; } }
            public global::System.Data.DataColumn RadiusColumn { get { return this.columnRadius; } }
            public global::System.Data.DataColumn DescriptionColumn { get { return this.columnDescription; } }
            public global::System.Data.DataColumn CountryCodeColumn { get { return this.columnCountryCode; } }
            public global::System.Data.DataColumn LanguageCodeColumn { get { return this.columnLanguageCode; } }
            public global::System.Data.DataColumn KindColumn { get { return this.columnKind; } }
            public global::System.Data.DataColumn SmartphoneUniqueIdentifierColumn { get { return this.columnSmartphoneUniqueIdentifier; } }
            public global::System.Data.DataColumn DeviceIdColumn { get { return this.columnDeviceId; } }
            public global::System.Data.DataColumn DeviceNameColumn { get { return this.columnDeviceName; } }
            public global::System.Data.DataColumn AppIdColumn { get { return this.columnAppId; } }
            public global::System.Data.DataColumn AppVersionColumn { get { return this.columnAppVersion; } }
            public global::System.Data.DataColumn PushIdColumn { get { return this.columnPushId; } }
            public global::System.Data.DataColumn CreationDateTimeColumn { get { return this.columnCreationDateTime; } }
            public global::System.Data.DataColumn LocationDateTimeColumn { get { return this.columnLocationDateTime; } }
            public global::System.Data.DataColumn LastTimeUpdatedColumn { get { return this.columnLastTimeUpdated; } }
            public global::System.Data.DataColumn NumberOfFailsColumn { get { return this.columnNumberOfFails; } }
            public global::System.Data.DataColumn SmartphoneAppNameColumn { get { return this.columnSmartphoneAppName; } }
            /// <summary>
            /// InitVars rebinds all nineteen fields to the clone.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                SmartphoneDataTable cln = ((SmartphoneDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new SmartphoneDataTable(); }
            internal void InitVars() {
                this.columnId = base.Columns["Id"];
                this.columnLatitude = base.Columns["Latitude"];
                this.columnLongitude = base.Columns["Longitude"];
                this.columnRadius = base.Columns["Radius"];
                this.columnDescription = base.Columns["Description"];
                this.columnCountryCode = base.Columns["CountryCode"];
                this.columnLanguageCode = base.Columns["LanguageCode"];
                this.columnKind = base.Columns["Kind"];
                this.columnSmartphoneUniqueIdentifier = base.Columns["SmartphoneUniqueIdentifier"];
                this.columnDeviceId = base.Columns["DeviceId"];
                this.columnDeviceName = base.Columns["DeviceName"];
                this.columnAppId = base.Columns["AppId"];
                this.columnAppVersion = base.Columns["AppVersion"];
                this.columnPushId = base.Columns["PushId"];
                this.columnCreationDateTime = base.Columns["CreationDateTime"];
                this.columnLocationDateTime = base.Columns["LocationDateTime"];
                this.columnLastTimeUpdated = base.Columns["LastTimeUpdated"];
                this.columnNumberOfFails = base.Columns["NumberOfFails"];
                this.columnSmartphoneAppName = base.Columns["SmartphoneAppName"];
            }
            private void InitClass() {
                this.columnId = new global::System.Data.DataColumn("Id", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnId);
                this.columnId.AutoIncrement = true;
                // New devices get the keys -1, -2, -3 and so on.
                this.columnId.AutoIncrementSeed = -1;
                this.columnId.AutoIncrementStep = -1;
                this.columnId.AllowDBNull = false;
                this.columnLatitude = new global::System.Data.DataColumn("Latitude", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLatitude);
                this.columnLongitude = new global::System.Data.DataColumn("Longitude", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLongitude);
                this.columnRadius = new global::System.Data.DataColumn("Radius", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnRadius);
                this.columnDescription = new global::System.Data.DataColumn("Description", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDescription);
                this.columnCountryCode = new global::System.Data.DataColumn("CountryCode", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCountryCode);
                this.columnCountryCode.MaxLength = 10;
                this.columnLanguageCode = new global::System.Data.DataColumn("LanguageCode", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLanguageCode);
                this.columnLanguageCode.MaxLength = 10;
                // Kind is capped at 50 characters.
                this.columnKind = new global::System.Data.DataColumn("Kind", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnKind);
                this.columnKind.MaxLength = 50;
                this.columnSmartphoneUniqueIdentifier = new global::System.Data.DataColumn("SmartphoneUniqueIdentifier", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSmartphoneUniqueIdentifier);
                this.columnSmartphoneUniqueIdentifier.MaxLength = 255;
                this.columnDeviceId = new global::System.Data.DataColumn("DeviceId", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDeviceId);
                this.columnDeviceId.MaxLength = 255;
                this.columnDeviceName = new global::System.Data.DataColumn("DeviceName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDeviceName);
                this.columnDeviceName.MaxLength = 255;
                this.columnAppId = new global::System.Data.DataColumn("AppId", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAppId);
                this.columnAppId.MaxLength = 255;
                this.columnAppVersion = new global::System.Data.DataColumn("AppVersion", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAppVersion);
                // AppVersion is capped at 50, while the other device strings allow 255.
                this.columnAppVersion.MaxLength = 50;
                // PushId has no length limit.
                this.columnPushId = new global::System.Data.DataColumn("PushId", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPushId);
                this.columnCreationDateTime = new global::System.Data.DataColumn("CreationDateTime", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCreationDateTime);
                this.columnLocationDateTime = new global::System.Data.DataColumn("LocationDateTime", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLocationDateTime);
                this.columnLastTimeUpdated = new global::System.Data.DataColumn("LastTimeUpdated", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLastTimeUpdated);
                // NumberOfFails accepts DBNull without an IsNull helper.
                this.columnNumberOfFails = new global::System.Data.DataColumn("NumberOfFails", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNumberOfFails);
                this.columnSmartphoneAppName = new global::System.Data.DataColumn("SmartphoneAppName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSmartphoneAppName);
                this.columnSmartphoneAppName.MaxLength = 255;
                // Id is the primary key of Smartphone.
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnId}, true));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new SmartphoneRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(SmartphoneRow); }
        }

        public partial class SmartphoneRow : global::System.Data.DataRow {
            private SmartphoneDataTable tableSmartphone;
            internal SmartphoneRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableSmartphone = ((SmartphoneDataTable)(this.Table));
            }
            public int Id {
                get {
                    try {
                        return ((int)(this[this.tableSmartphone.IdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Id' in table 'Smartphone' is DBNull.", e);
                    }
                }
                set { this[this.tableSmartphone.IdColumn] = value; }
            }
            /// <summary>
            /// Check IsLatitudeNull, IsLongitudeNull and IsRadiusNull first, because unset values
            /// throw rather than read as 0.
            /// </summary>
            public double Latitude {
                get {
                    try {
                        return ((double)(this[this.tableSmartphone.LatitudeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Latitude' in table 'Smartphone' is DBNull.", e);
                    }
                }
                set { this[this.tableSmartphone.LatitudeColumn] = value; }
            }
            public double Longitude {
                get {
                    try {
                        return ((double)(this[this.tableSmartphone.LongitudeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Longitude' in table 'Smartphone' is DBNull.", e);
                    }
                }
                set { this[this.tableSmartphone.LongitudeColumn] = value; }
            }
            public double Radius {
                get {
                    try {
                        return ((double)(this[this.tableSmartphone.RadiusColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Radius' in table 'Smartphone' is DBNull.", e);
                    }
                }
                set { this[this.tableSmartphone.RadiusColumn] = value; }
            }
            public string Description {
                get {
                    if (this.IsDescriptionNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmartphone.DescriptionColumn]));
                }
                set { this[this.tableSmartphone.DescriptionColumn] = value; }
            }
            public string CountryCode {
                get {
                    if (this.IsCountryCodeNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmartphone.CountryCodeColumn]));
                }
                set { this[this.tableSmartphone.CountryCodeColumn] = value; }
            }
            public string LanguageCode {
                get {
                    if (this.IsLanguageCodeNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmartphone.LanguageCodeColumn]));
                }
                set { this[this.tableSmartphone.LanguageCodeColumn] = value; }
            }
            public string Kind {
                get {
                    if (this.IsKindNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmartphone.KindColumn]));
                }
                set { this[this.tableSmartphone.KindColumn] = value; }
            }
            public string SmartphoneUniqueIdentifier {
                get {
                    if (this.IsSmartphoneUniqueIdentifierNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmartphone.SmartphoneUniqueIdentifierColumn]));
                }
                set { this[this.tableSmartphone.SmartphoneUniqueIdentifierColumn] = value; }
            }
            public string DeviceId {
                get {
                    if (this.IsDeviceIdNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmartphone.DeviceIdColumn]));
                }
                set { this[this.tableSmartphone.DeviceIdColumn] = value; }
            }
            public string DeviceName {
                get {
                    if (this.IsDeviceNameNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmartphone.DeviceNameColumn]));
                }
                set { this[this.tableSmartphone.DeviceNameColumn] = value; }
            }
            public string AppId {
                get {
                    if (this.IsAppIdNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmartphone.AppIdColumn]));
                }
                set { this[this.tableSmartphone.AppIdColumn] = value; }
            }
            public string AppVersion {
                get {
                    if (this.IsAppVersionNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmartphone.AppVersionColumn]));
                }
                set { this[this.tableSmartphone.AppVersionColumn] = value; }
            }
            public string PushId {
                get {
                    if (this.IsPushIdNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmartphone.PushIdColumn]));
                }
                set { this[this.tableSmartphone.PushIdColumn] = value; }
            }
            /// <summary>
            /// Each of the three date columns has an IsNull helper. Call it before reading, because
            /// an unset date throws.
            /// </summary>
            public global::System.DateTime CreationDateTime {
                get {
                    try {
                        return ((global::System.DateTime)(this[this.tableSmartphone.CreationDateTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'CreationDateTime' in table 'Smartphone' is DBNull.", e);
                    }
                }
                set { this[this.tableSmartphone.CreationDateTimeColumn] = value; }
            }
            public global::System.DateTime LocationDateTime {
                get {
                    try {
                        return ((global::System.DateTime)(this[this.tableSmartphone.LocationDateTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'LocationDateTime' in table 'Smartphone' is DBNull.", e);
                    }
                }
                set { this[this.tableSmartphone.LocationDateTimeColumn] = value; }
            }
            public global::System.DateTime LastTimeUpdated {
                get {
                    try {
                        return ((global::System.DateTime)(this[this.tableSmartphone.LastTimeUpdatedColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'LastTimeUpdated' in table 'Smartphone' is DBNull.", e);
                    }
                }
                set { this[this.tableSmartphone.LastTimeUpdatedColumn] = value; }
            }
            /// <summary>
            /// An unset NumberOfFails throws StrongTypingException rather than reading as 0.
            /// </summary>
            public int NumberOfFails {
                get {
                    try {
                        return ((int)(this[this.tableSmartphone.NumberOfFailsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'NumberOfFails' in table 'Smartphone' is DBNull.", e);
                    }
                }
                set { this[this.tableSmartphone.NumberOfFailsColumn] = value; }
            }
            public string SmartphoneAppName {
                get {
                    if (this.IsSmartphoneAppNameNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmartphone.SmartphoneAppNameColumn]));
                }
                set { this[this.tableSmartphone.SmartphoneAppNameColumn] = value; }
            }
            public bool IsLatitudeNull() { return this.IsNull(this.tableSmartphone.LatitudeColumn); }
            public bool IsLongitudeNull() { return this.IsNull(this.tableSmartphone.LongitudeColumn); }
            public bool IsRadiusNull() { return this.IsNull(this.tableSmartphone.RadiusColumn); }
            public bool IsDescriptionNull() { return this.IsNull(this.tableSmartphone.DescriptionColumn); }
            public bool IsCountryCodeNull() { return this.IsNull(this.tableSmartphone.CountryCodeColumn); }
            public bool IsLanguageCodeNull() { return this.IsNull(this.tableSmartphone.LanguageCodeColumn); }
            public bool IsKindNull() { return this.IsNull(this.tableSmartphone.KindColumn); }
            public bool IsSmartphoneUniqueIdentifierNull() { return this.IsNull(this.tableSmartphone.SmartphoneUniqueIdentifierColumn); }
            public bool IsDeviceIdNull() { return this.IsNull(this.tableSmartphone.DeviceIdColumn); }
            public bool IsDeviceNameNull() { return this.IsNull(this.tableSmartphone.DeviceNameColumn); }
            public bool IsAppIdNull() { return this.IsNull(this.tableSmartphone.AppIdColumn); }
            public bool IsAppVersionNull() { return this.IsNull(this.tableSmartphone.AppVersionColumn); }
            public bool IsPushIdNull() { return this.IsNull(this.tableSmartphone.PushIdColumn); }
            public bool IsCreationDateTimeNull() { return this.IsNull(this.tableSmartphone.CreationDateTimeColumn); }
            public bool IsLocationDateTimeNull() { return this.IsNull(this.tableSmartphone.LocationDateTimeColumn); }
            public bool IsLastTimeUpdatedNull() { return this.IsNull(this.tableSmartphone.LastTimeUpdatedColumn); }
            public bool IsSmartphoneAppNameNull() { return this.IsNull(this.tableSmartphone.SmartphoneAppNameColumn); }
        }

        [global::System.Serializable()]
        public partial class SmartphoneAppsDataTable : global::System.Data.TypedTableBase<SmartphoneAppsRow> {
            /// <summary>
            /// SmartphoneApps holds per-app settings. IphoneCertificate has no length limit, and
            /// the other text columns are capped at 255. Alias accepts DBNull without a helper.
            /// </summary>
            private global::System.Data.DataColumn columnId;
            private global::System.Data.DataColumn columnAlias;
            private global::System.Data.DataColumn columnSmartphoneAppName;
            private global::System.Data.DataColumn columnIphoneCertificate;
            private global::System.Data.DataColumn columnIphonePassword;
            private global::System.Data.DataColumn columnAndroidApiKey;
            private global::System.Data.DataColumn columnWindowsPackageSID;
            private global::System.Data.DataColumn columnWindowsCrypticKey;
            private global::System.Data.DataColumn columnUniqueAppName;
            public SmartphoneAppsDataTable() {
                this.TableName = "SmartphoneApps";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only naming and locale settings.
            /// </summary>
            internal SmartphoneAppsDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn IdColumn { get { return this.columnId; } }
            public global::System.Data.DataColumn AliasColumn { get { return this.columnAlias; } }
            public global::System.Data.DataColumn SmartphoneAppNameColumn { get { return this.columnSmartphoneAppName; } }
            public global::System.Data.DataColumn IphoneCertificateColumn { get { return this.columnIphoneCertificate; } }
            public global::System.Data.DataColumn IphonePasswordColumn { get { return this.columnIphonePassword; } }
            public global::System.Data.DataColumn AndroidApiKeyColumn { get { return this.columnAndroidApiKey; } }
            public global::System.Data.DataColumn WindowsPackageSIDColumn { get { return this.columnWindowsPackageSID; } }
            public global::System.Data.DataColumn WindowsCrypticKeyColumn { get { return this.columnWindowsCrypticKey; } }
            public global::System.Data.DataColumn UniqueAppNameColumn { get { return this.columnUniqueAppName; } }
            /// <summary>
            /// The fields are rebound to the clone's own columns.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                SmartphoneAppsDataTable cln = ((SmartphoneAppsDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new SmartphoneAppsDataTable(); }
            internal void InitVars() {
                this.columnId = base.Columns["Id"];
                this.columnAlias = base.Columns["Alias"];
                this.columnSmartphoneAppName = base.Columns["SmartphoneAppName"];
                this.columnIphoneCertificate = base.Columns["IphoneCertificate"];
                this.columnIphonePassword = base.Columns["IphonePassword"];
                this.columnAndroidApiKey = base.Columns["AndroidApiKey"];
                this.columnWindowsPackageSID = base.Columns["WindowsPackageSID"];
                this.columnWindowsCrypticKey = base.Columns["WindowsCrypticKey"];
                this.columnUniqueAppName = base.Columns["UniqueAppName"];
            }
            private void InitClass() {
                this.columnId = new global::System.Data.DataColumn("Id", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnId);
                this.columnId.AutoIncrement = true;
                // New apps are numbered -1, -2, -3 and so on.
                this.columnId.AutoIncrementSeed = -1;
                this.columnId.AutoIncrementStep = -1;
                this.columnId.AllowDBNull = false;
                this.columnAlias = new global::System.Data.DataColumn("Alias", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAlias);
                this.columnSmartphoneAppName = new global::System.Data.DataColumn("SmartphoneAppName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSmartphoneAppName);
                this.columnSmartphoneAppName.MaxLength = 255;
                this.columnIphoneCertificate = new global::System.Data.DataColumn("IphoneCertificate", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnIphoneCertificate);
                this.columnIphonePassword = new global::System.Data.DataColumn("IphonePassword", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnIphonePassword);
                this.columnIphonePassword.MaxLength = 255;
                this.columnAndroidApiKey = new global::System.Data.DataColumn("AndroidApiKey", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAndroidApiKey);
                this.columnAndroidApiKey.MaxLength = 255;
                this.columnWindowsPackageSID = new global::System.Data.DataColumn("WindowsPackageSID", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnWindowsPackageSID);
                this.columnWindowsPackageSID.MaxLength = 255;
                this.columnWindowsCrypticKey = new global::System.Data.DataColumn("WindowsCrypticKey", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnWindowsCrypticKey);
                this.columnWindowsCrypticKey.MaxLength = 255;
                this.columnUniqueAppName = new global::System.Data.DataColumn("UniqueAppName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUniqueAppName);
                this.columnUniqueAppName.MaxLength = 255;
                // Id is the primary key of SmartphoneApps.
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnId}, true));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new SmartphoneAppsRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(SmartphoneAppsRow); }
        }

        public partial class SmartphoneAppsRow : global::System.Data.DataRow {
            private SmartphoneAppsDataTable tableSmartphoneApps;
            internal SmartphoneAppsRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableSmartphoneApps = ((SmartphoneAppsDataTable)(this.Table));
            }
            public int Id {
                get {
                    try {
                        return ((int)(this[this.tableSmartphoneApps.IdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Id' in table 'SmartphoneApps' is DBNull.", e);
                    }
                }
                set { this[this.tableSmartphoneApps.IdColumn] = value; }
            }
            /// <summary>
            /// An unset Alias throws StrongTypingException. Test IsNull with AliasColumn first.
            /// </summary>
            public int Alias {
                get {
                    try {
                        return ((int)(this[this.tableSmartphoneApps.AliasColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Alias' in table 'SmartphoneApps' is DBNull.", e);
                    }
                }
                set { this[this.tableSmartphoneApps.AliasColumn] = value; }
            }
            public string SmartphoneAppName {
                get {
                    if (this.IsSmartphoneAppNameNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmartphoneApps.SmartphoneAppNameColumn]));
                }
                set { this[this.tableSmartphoneApps.SmartphoneAppNameColumn] = value; }
            }
            public string IphoneCertificate {
                get {
                    if (this.IsIphoneCertificateNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmartphoneApps.IphoneCertificateColumn]));
                }
                set { this[this.tableSmartphoneApps.IphoneCertificateColumn] = value; }
            }
            public string IphonePassword {
                get {
                    if (this.IsIphonePasswordNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmartphoneApps.IphonePasswordColumn]));
                }
                set { this[this.tableSmartphoneApps.IphonePasswordColumn] = value; }
            }
            public string AndroidApiKey {
                get {
                    if (this.IsAndroidApiKeyNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmartphoneApps.AndroidApiKeyColumn]));
                }
                set { this[this.tableSmartphoneApps.AndroidApiKeyColumn] = value; }
            }
            public string WindowsPackageSID {
                get {
                    if (this.IsWindowsPackageSIDNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmartphoneApps.WindowsPackageSIDColumn]));
                }
                set { this[this.tableSmartphoneApps.WindowsPackageSIDColumn] = value; }
            }
            public string WindowsCrypticKey {
                get {
                    if (this.IsWindowsCrypticKeyNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmartphoneApps.WindowsCrypticKeyColumn]));
                }
                set { this[this.tableSmartphoneApps.WindowsCrypticKeyColumn] = value; }
            }
            public string UniqueAppName {
                get {
                    if (this.IsUniqueAppNameNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSmartphoneApps.UniqueAppNameColumn]));
                }
                set { this[this.tableSmartphoneApps.UniqueAppNameColumn] = value; }
            }
            public bool IsSmartphoneAppNameNull() { return this.IsNull(this.tableSmartphoneApps.SmartphoneAppNameColumn); }
            public bool IsIphoneCertificateNull() { return this.IsNull(this.tableSmartphoneApps.IphoneCertificateColumn); }
            public bool IsIphonePasswordNull() { return this.IsNull(this.tableSmartphoneApps.IphonePasswordColumn); }
            public bool IsAndroidApiKeyNull() { return this.IsNull(this.tableSmartphoneApps.AndroidApiKeyColumn); }
            public bool IsWindowsPackageSIDNull() { return this.IsNull(this.tableSmartphoneApps.WindowsPackageSIDColumn); }
            public bool IsWindowsCrypticKeyNull() { return this.IsNull(this.tableSmartphoneApps.WindowsCrypticKeyColumn); }
            public bool IsUniqueAppNameNull() { return this.IsNull(this.tableSmartphoneApps.UniqueAppNameColumn); }
        }

        [global::System.Serializable()]
        public partial class KP_Smartphones_GroupsDataTable : global::System.Data.TypedTableBase<KP_Smartphones_GroupsRow> {
            /// <summary>
            /// This is a join table of smartphone ids and group ids. Both are required. There is no
            /// key, so duplicate pairs are accepted and Rows.Find is unavailable.
            /// </summary>
            private global::System.Data.DataColumn columnSmartphoneId;
            private global::System.Data.DataColumn columnGroupId;
            public KP_Smartphones_GroupsDataTable() {
                this.TableName = "KP_Smartphones_Groups";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only naming and locale settings.
            /// </summary>
            internal KP_Smartphones_GroupsDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn SmartphoneIdColumn { get { return this.columnSmartphoneId; } }
            public global::System.Data.DataColumn GroupIdColumn { get { return this.columnGroupId; } }
            /// <summary>
            /// InitVars rebinds the two fields to the clone.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                KP_Smartphones_GroupsDataTable cln = ((KP_Smartphones_GroupsDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new KP_Smartphones_GroupsDataTable(); }
            internal void InitVars() {
                this.columnSmartphoneId = base.Columns["SmartphoneId"];
                this.columnGroupId = base.Columns["GroupId"];
            }
            private void InitClass() {
                this.columnSmartphoneId = new global::System.Data.DataColumn("SmartphoneId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSmartphoneId);
                this.columnSmartphoneId.AllowDBNull = false;
                this.columnGroupId = new global::System.Data.DataColumn("GroupId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGroupId);
                this.columnGroupId.AllowDBNull = false;
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new KP_Smartphones_GroupsRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(KP_Smartphones_GroupsRow); }
        }

        public partial class KP_Smartphones_GroupsRow : global::System.Data.DataRow {
            private KP_Smartphones_GroupsDataTable tableKP_Smartphones_Groups;
            internal KP_Smartphones_GroupsRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableKP_Smartphones_Groups = ((KP_Smartphones_GroupsDataTable)(this.Table));
            }
            /// <summary>
            /// Both ids throw StrongTypingException if they are read before being set.
            /// </summary>
            public int SmartphoneId {
                get {
                    try {
                        return ((int)(this[this.tableKP_Smartphones_Groups.SmartphoneIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'SmartphoneId' in table 'KP_Smartphones_Groups' is DBNull.", e);
                    }
                }
                set { this[this.tableKP_Smartphones_Groups.SmartphoneIdColumn] = value; }
            }
            public int GroupId {
                get {
                    try {
                        return ((int)(this[this.tableKP_Smartphones_Groups.GroupIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'GroupId' in table 'KP_Smartphones_Groups' is DBNull.", e);
                    }
                }
                set { this[this.tableKP_Smartphones_Groups.GroupIdColumn] = value; }
            }
        }

        [global::System.Serializable()]
        public partial class SmartphoneLocationHistoryDataTable : global::System.Data.TypedTableBase<SmartphoneLocationHistoryRow> {
            /// <summary>
            /// Holds one row per recorded position. SmartphoneId is required, and the coordinates
            /// and time are optional, each with an IsNull helper.
            /// </summary>
            private global::System.Data.DataColumn columnId;
            private global::System.Data.DataColumn columnSmartphoneId;
            private global::System.Data.DataColumn columnLatitude;
            private global::System.Data.DataColumn columnLongitude;
            private global::System.Data.DataColumn columnLocationDateTime;
            public SmartphoneLocationHistoryDataTable() {
                this.TableName = "SmartphoneLocationHistory";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only naming and locale settings.
            /// </summary>
            internal SmartphoneLocationHistoryDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn IdColumn { get { return this.columnId; } }
            public global::System.Data.DataColumn SmartphoneIdColumn { get { return this.columnSmartphoneId; } }
            public global::System.Data.DataColumn LatitudeColumn { get { return this.columnLatitude; } }
            public global::System.Data.DataColumn LongitudeColumn { get { return this.columnLongitude; } }
            public global::System.Data.DataColumn LocationDateTimeColumn { get { return this.columnLocationDateTime; } }
            /// <summary>
            /// The fields are rebound to the clone's own columns.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                SmartphoneLocationHistoryDataTable cln = ((SmartphoneLocationHistoryDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new SmartphoneLocationHistoryDataTable(); }
            internal void InitVars() {
                this.columnId = base.Columns["Id"];
                this.columnSmartphoneId = base.Columns["SmartphoneId"];
                this.columnLatitude = base.Columns["Latitude"];
                this.columnLongitude = base.Columns["Longitude"];
                this.columnLocationDateTime = base.Columns["LocationDateTime"];
            }
            private void InitClass() {
                this.columnId = new global::System.Data.DataColumn("Id", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnId);
                this.columnId.AutoIncrement = true;
                // New history rows are numbered -1, -2, -3 and so on.
                this.columnId.AutoIncrementSeed = -1;
                this.columnId.AutoIncrementStep = -1;
                this.columnId.AllowDBNull = false;
                this.columnSmartphoneId = new global::System.Data.DataColumn("SmartphoneId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSmartphoneId);
                this.columnSmartphoneId.AllowDBNull = false;
                this.columnLatitude = new global::System.Data.DataColumn("Latitude", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLatitude);
                this.columnLongitude = new global::System.Data.DataColumn("Longitude", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLongitude);
                this.columnLocationDateTime = new global::System.Data.DataColumn("LocationDateTime", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLocationDateTime);
                // Id is the only unique column, so two rows may carry the same device and time.
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnId}, true));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new SmartphoneLocationHistoryRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(SmartphoneLocationHistoryRow); }
        }

        public partial class SmartphoneLocationHistoryRow : global::System.Data.DataRow {
            private SmartphoneLocationHistoryDataTable tableSmartphoneLocationHistory;
            internal SmartphoneLocationHistoryRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableSmartphoneLocationHistory = ((SmartphoneLocationHistoryDataTable)(this.Table));
            }
            public int Id {
                get {
                    try {
                        return ((int)(this[this.tableSmartphoneLocationHistory.IdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Id' in table 'SmartphoneLocationHistory' is DBNull.", e);
                    }
                }
                set { this[this.tableSmartphoneLocationHistory.IdColumn] = value; }
            }
            public int SmartphoneId {
                get {
                    try {
                        return ((int)(this[this.tableSmartphoneLocationHistory.SmartphoneIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'SmartphoneId' in table 'SmartphoneLocationHistory' is DBNull.", e);
                    }
                }
                set { this[this.tableSmartphoneLocationHistory.SmartphoneIdColumn] = value; }
            }
            /// <summary>
            /// Check IsLatitudeNull, IsLongitudeNull and IsLocationDateTimeNull before reading.
            /// </summary>
            public double Latitude {
                get {
                    try {
                        return ((double)(this[this.tableSmartphoneLocationHistory.LatitudeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Latitude' in table 'SmartphoneLocationHistory' is DBNull.", e);
                    }
                }
                set { this[this.tableSmartphoneLocationHistory.LatitudeColumn] = value; }
            }
            public double Longitude {
                get {
                    try {
                        return ((double)(this[this.tableSmartphoneLocationHistory.LongitudeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Longitude' in table 'SmartphoneLocationHistory' is DBNull.", e);
                    }
                }
                set { this[this.tableSmartphoneLocationHistory.LongitudeColumn] = value; }
            }
            public global::System.DateTime LocationDateTime {
                get {
                    try {
                        return ((global::System.DateTime)(this[this.tableSmartphoneLocationHistory.LocationDateTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'LocationDateTime' in table 'SmartphoneLocationHistory' is DBNull.", e);
                    }
                }
                set { this[this.tableSmartphoneLocationHistory.LocationDateTimeColumn] = value; }
            }
            public bool IsLatitudeNull() { return this.IsNull(this.tableSmartphoneLocationHistory.LatitudeColumn); }
            public bool IsLongitudeNull() { return this.IsNull(this.tableSmartphoneLocationHistory.LongitudeColumn); }
            public bool IsLocationDateTimeNull() { return this.IsNull(this.tableSmartphoneLocationHistory.LocationDateTimeColumn); }
        }

        [global::System.Serializable()]
        public partial class SocialMediaAccountsDataTable : global::System.Data.TypedTableBase<SocialMediaAccountsRow> {
            /// <summary>
            /// Only an Id key column is declared, and the typed row exposes nothing else.
            /// </summary>
            private global::System.Data.DataColumn columnId;
            public SocialMediaAccountsDataTable() {
                this.TableName = "SocialMediaAccounts";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only naming and locale settings.
            /// </summary>
            internal SocialMediaAccountsDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn IdColumn { get { return this.columnId; } }
            /// <summary>
            /// InitVars rebinds the Id field to the clone.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                SocialMediaAccountsDataTable cln = ((SocialMediaAccountsDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new SocialMediaAccountsDataTable(); }
            internal void InitVars() {
                this.columnId = base.Columns["Id"];
            }
            private void InitClass() {
                this.columnId = new global::System.Data.DataColumn("Id", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnId);
                // New rows are numbered -1, -2, -3 and so on.
                this.columnId.AutoIncrement = true;
                this.columnId.AutoIncrementSeed = -1;
                this.columnId.AutoIncrementStep = -1;
                this.columnId.AllowDBNull = false;
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnId}, true));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new SocialMediaAccountsRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(SocialMediaAccountsRow); }
        }

        public partial class SocialMediaAccountsRow : global::System.Data.DataRow {
            private SocialMediaAccountsDataTable tableSocialMediaAccounts;
            internal SocialMediaAccountsRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableSocialMediaAccounts = ((SocialMediaAccountsDataTable)(this.Table));
            }
            public int Id {
                get {
                    try {
                        return ((int)(this[this.tableSocialMediaAccounts.IdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Id' in table 'SocialMediaAccounts' is DBNull.", e);
                    }
                }
                set { this[this.tableSocialMediaAccounts.IdColumn] = value; }
            }
        }

        [global::System.Serializable()]
        public partial class KP_SocialMediaAccounts_GroupsDataTable : global::System.Data.TypedTableBase<KP_SocialMediaAccounts_GroupsRow> {
            /// <summary>
            /// This is a join table of social media account ids and group ids. Both are required.
            /// There is no key, so duplicate pairs are accepted.
            /// </summary>
            private global::System.Data.DataColumn columnSocialMediaAccountId;
            private global::System.Data.DataColumn columnGroupId;
            public KP_SocialMediaAccounts_GroupsDataTable() {
                this.TableName = "KP_SocialMediaAccounts_Groups";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only naming and locale settings.
            /// </summary>
            internal KP_SocialMediaAccounts_GroupsDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn SocialMediaAccountIdColumn { get { return this.columnSocialMediaAccountId; } }
            public global::System.Data.DataColumn GroupIdColumn { get { return this.columnGroupId; } }
            /// <summary>
            /// The two fields are rebound to the clone.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                KP_SocialMediaAccounts_GroupsDataTable cln = ((KP_SocialMediaAccounts_GroupsDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new KP_SocialMediaAccounts_GroupsDataTable(); }
            internal void InitVars() {
                this.columnSocialMediaAccountId = base.Columns["SocialMediaAccountId"];
                this.columnGroupId = base.Columns["GroupId"];
            }
            private void InitClass() {
                this.columnSocialMediaAccountId = new global::System.Data.DataColumn("SocialMediaAccountId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSocialMediaAccountId);
                this.columnSocialMediaAccountId.AllowDBNull = false;
                this.columnGroupId = new global::System.Data.DataColumn("GroupId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGroupId);
                this.columnGroupId.AllowDBNull = false;
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new KP_SocialMediaAccounts_GroupsRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(KP_SocialMediaAccounts_GroupsRow); }
        }

        public partial class KP_SocialMediaAccounts_GroupsRow : global::System.Data.DataRow {
            private KP_SocialMediaAccounts_GroupsDataTable tableKP_SocialMediaAccounts_Groups;
            internal KP_SocialMediaAccounts_GroupsRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableKP_SocialMediaAccounts_Groups = ((KP_SocialMediaAccounts_GroupsDataTable)(this.Table));
            }
            /// <summary>
            /// Both ids throw StrongTypingException if they are read before being set.
            /// </summary>
            public int SocialMediaAccountId {
                get {
                    try {
                        return ((int)(this[this.tableKP_SocialMediaAccounts_Groups.SocialMediaAccountIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'SocialMediaAccountId' in table 'KP_SocialMediaAccounts_Groups' is DBNull.", e);
                    }
                }
                set { this[this.tableKP_SocialMediaAccounts_Groups.SocialMediaAccountIdColumn] = value; }
            }
            public int GroupId {
                get {
                    try {
                        return ((int)(this[this.tableKP_SocialMediaAccounts_Groups.GroupIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'GroupId' in table 'KP_SocialMediaAccounts_Groups' is DBNull.", e);
                    }
                }
                set { this[this.tableKP_SocialMediaAccounts_Groups.GroupIdColumn] = value; }
            }
        }

        [global::System.Serializable()]
        public partial class SocialMediaAppsDataTable : global::System.Data.TypedTableBase<SocialMediaAppsRow> {
            /// <summary>
            /// Only an Id key column is declared, and the typed row exposes nothing else.
            /// </summary>
            private global::System.Data.DataColumn columnId;
            public SocialMediaAppsDataTable() {
                this.TableName = "SocialMediaApps";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only naming and locale settings.
            /// </summary>
            internal SocialMediaAppsDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn IdColumn { get { return this.columnId; } }
            /// <summary>
            /// InitVars rebinds the Id field to the clone.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                SocialMediaAppsDataTable cln = ((SocialMediaAppsDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new SocialMediaAppsDataTable(); }
            internal void InitVars() {
                this.columnId = base.Columns["Id"];
            }
            private void InitClass() {
                this.columnId = new global::System.Data.DataColumn("Id", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnId);
                // New rows are numbered -1, -2, -3 and so on.
                this.columnId.AutoIncrement = true;
                this.columnId.AutoIncrementSeed = -1;
                this.columnId.AutoIncrementStep = -1;
                this.columnId.AllowDBNull = false;
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnId}, true));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new SocialMediaAppsRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(SocialMediaAppsRow); }
        }

        public partial class SocialMediaAppsRow : global::System.Data.DataRow {
            private SocialMediaAppsDataTable tableSocialMediaApps;
            internal SocialMediaAppsRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableSocialMediaApps = ((SocialMediaAppsDataTable)(this.Table));
            }
            public int Id {
                get {
                    try {
                        return ((int)(this[this.tableSocialMediaApps.IdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Id' in table 'SocialMediaApps' is DBNull.", e);
                    }
                }
                set { this[this.tableSocialMediaApps.IdColumn] = value; }
            }
        }

        [global::System.Serializable()]
        public partial class GisInformationDataTable : global::System.Data.TypedTableBase<GisInformationRow> {
            /// <summary>
            /// In GisInformation, Name is capped at 255 and Kind at 50. KindId accepts DBNull
            /// without an IsNull helper.
            /// </summary>
            private global::System.Data.DataColumn columnId;
            private global::System.Data.DataColumn columnName;
            private global::System.Data.DataColumn columnKind;
            private global::System.Data.DataColumn columnKindId;
            private global::System.Data.DataColumn columnLatitude;
            private global::System.Data.DataColumn columnLongitude;
            private global::System.Data.DataColumn columnRadius;
            public GisInformationDataTable() {
                this.TableName = "GisInformation";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only naming and locale settings.
            /// </summary>
            internal GisInformationDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn IdColumn { get { return this.columnId; } }
            public global::System.Data.DataColumn NameColumn { get { return this.columnName; } }
            public global::System.Data.DataColumn KindColumn { get { return this.columnKind; } }
            public global::System.Data.DataColumn KindIdColumn { get { return this.columnKindId; } }
            public global::System.Data.DataColumn LatitudeColumn { get { return this.columnLatitude; } }
            public global::System.Data.DataColumn LongitudeColumn { get { return this.columnLongitude; } }
            public global::System.Data.DataColumn RadiusColumn { get { return this.columnRadius; } }
            /// <summary>
            /// The fields are rebound to the clone's own columns.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                GisInformationDataTable cln = ((GisInformationDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new GisInformationDataTable(); }
            internal void InitVars() {
                this.columnId = base.Columns["Id"];
                this.columnName = base.Columns["Name"];
                this.columnKind = base.Columns["Kind"];
                this.columnKindId = base.Columns["KindId"];
                this.columnLatitude = base.Columns["Latitude"];
                this.columnLongitude = base.Columns["Longitude"];
                this.columnRadius = base.Columns["Radius"];
            }
            private void InitClass() {
                this.columnId = new global::System.Data.DataColumn("Id", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnId);
                // New areas get the keys -1, -2, -3 and so on.
                this.columnId.AutoIncrement = true;
                this.columnId.AutoIncrementSeed = -1;
                this.columnId.AutoIncrementStep = -1;
                this.columnId.AllowDBNull = false;
                this.columnName = new global::System.Data.DataColumn("Name", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnName);
                this.columnName.MaxLength = 255;
                this.columnKind = new global::System.Data.DataColumn("Kind", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnKind);
                this.columnKind.MaxLength = 50;
                this.columnKindId = new global::System.Data.DataColumn("KindId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnKindId);
                this.columnLatitude = new global::System.Data.DataColumn("Latitude", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLatitude);
                this.columnLongitude = new global::System.Data.DataColumn("Longitude", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLongitude);
                this.columnRadius = new global::System.Data.DataColumn("Radius", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnRadius);
                // Id is the primary key of GisInformation.
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnId}, true));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new GisInformationRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(GisInformationRow); }
        }

        public partial class GisInformationRow : global::System.Data.DataRow {
            private GisInformationDataTable tableGisInformation;
            internal GisInformationRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableGisInformation = ((GisInformationDataTable)(this.Table));
            }
            public int Id {
                get {
                    try {
                        return ((int)(this[this.tableGisInformation.IdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Id' in table 'GisInformation' is DBNull.", e);
                    }
                }
                set { this[this.tableGisInformation.IdColumn] = value; }
            }
            public string Name {
                get {
                    if (this.IsNameNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableGisInformation.NameColumn]));
                }
                set { this[this.tableGisInformation.NameColumn] = value; }
            }
            public string Kind {
                get {
                    if (this.IsKindNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableGisInformation.KindColumn]));
                }
                set { this[this.tableGisInformation.KindColumn] = value; }
            }
            /// <summary>
            /// An unset KindId throws StrongTypingException. Test IsNull with KindIdColumn first.
            /// </summary>
            public int KindId {
                get {
                    try {
                        return ((int)(this[this.tableGisInformation.KindIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'KindId' in table 'GisInformation' is DBNull.", e);
                    }
                }
                set { this[this.tableGisInformation.KindIdColumn] = value; }
            }
            public double Latitude {
                get {
                    try {
                        return ((double)(this[this.tableGisInformation.LatitudeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Latitude' in table 'GisInformation' is DBNull.", e);
                    }
                }
                set { this[this.tableGisInformation.LatitudeColumn] = value; }
            }
            public double Longitude {
                get {
                    try {
                        return ((double)(this[this.tableGisInformation.LongitudeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Longitude' in table 'GisInformation' is DBNull.", e);
                    }
                }
                set { this[this.tableGisInformation.LongitudeColumn] = value; }
            }
            /// <summary>
            /// Radius, like the coordinates, is a double with no range check here. Check
            /// IsRadiusNull before reading.
            /// </summary>
            public double Radius {
                get {
                    try {
                        return ((double)(this[this.tableGisInformation.RadiusColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Radius' in table 'GisInformation' is DBNull.", e);
                    }
                }
                set { this[this.tableGisInformation.RadiusColumn] = value; }
            }
            public bool IsNameNull() { return this.IsNull(this.tableGisInformation.NameColumn); }
            public bool IsKindNull() { return this.IsNull(this.tableGisInformation.KindColumn); }
            public bool IsLatitudeNull() { return this.IsNull(this.tableGisInformation.LatitudeColumn); }
            public bool IsLongitudeNull() { return this.IsNull(this.tableGisInformation.LongitudeColumn); }
            public bool IsRadiusNull() { return this.IsNull(this.tableGisInformation.RadiusColumn); }
        }

        [global::System.Serializable()]
        public partial class EmailSettingsDataTable : global::System.Data.TypedTableBase<EmailSettingsRow> {
            /// <summary>
            /// In EmailSettings, the three template columns have no length limit. Name and the
            /// subject prefixes are capped at 255, and the codes at 10.
            /// </summary>
            private global::System.Data.DataColumn columnId;
            private global::System.Data.DataColumn columnName;
            private global::System.Data.DataColumn columnCountryCode;
            private global::System.Data.DataColumn columnLanguageCode;
            private global::System.Data.DataColumn columnAlertTemplate;
            private global::System.Data.DataColumn columnAlertSubjectPrefix;
            private global::System.Data.DataColumn columnNewsletterTemplate;
            private global::System.Data.DataColumn columnNewsletterSubjectPrefix;
            private global::System.Data.DataColumn columnEmailTemplate;
            private global::System.Data.DataColumn columnEmailSubjectPrefix;
            public EmailSettingsDataTable() {
                this.TableName = "EmailSettings";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only naming and locale settings.
            /// </summary>
            internal EmailSettingsDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn IdColumn { get { return this.columnId; } }
            public global::System.Data.DataColumn NameColumn { get { return this.columnName; } }
            public global::System.Data.DataColumn CountryCodeColumn { get { return this.columnCountryCode; } }
            public global::System.Data.DataColumn LanguageCodeColumn { get { return this.columnLanguageCode; } }
            public global::System.Data.DataColumn AlertTemplateColumn { get { return this.columnAlertTemplate; } }
            public global::System.Data.DataColumn AlertSubjectPrefixColumn { get { return this.columnAlertSubjectPrefix; } }
            public global::System.Data.DataColumn NewsletterTemplateColumn { get { return this.columnNewsletterTemplate; } }
            public global::System.Data.DataColumn NewsletterSubjectPrefixColumn { get { return this.columnNewsletterSubjectPrefix; } }
            public global::System.Data.DataColumn EmailTemplateColumn { get { return this.columnEmailTemplate; } }
            public global::System.Data.DataColumn EmailSubjectPrefixColumn { get { return this.columnEmailSubjectPrefix; } }
            /// <summary>
            /// InitVars rebinds all ten fields to the clone.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                EmailSettingsDataTable cln = ((EmailSettingsDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new EmailSettingsDataTable(); }
            internal void InitVars() {
                this.columnId = base.Columns["Id"];
                this.columnName = base.Columns["Name"];
                this.columnCountryCode = base.Columns["CountryCode"];
                this.columnLanguageCode = base.Columns["LanguageCode"];
                this.columnAlertTemplate = base.Columns["AlertTemplate"];
                this.columnAlertSubjectPrefix = base.Columns["AlertSubjectPrefix"];
                this.columnNewsletterTemplate = base.Columns["NewsletterTemplate"];
                this.columnNewsletterSubjectPrefix = base.Columns["NewsletterSubjectPrefix"];
                this.columnEmailTemplate = base.Columns["EmailTemplate"];
                this.columnEmailSubjectPrefix = base.Columns["EmailSubjectPrefix"];
            }
            private void InitClass() {
                this.columnId = new global::System.Data.DataColumn("Id", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnId);
                // New settings rows are numbered -1, -2, -3 and so on.
                this.columnId.AutoIncrement = true;
                this.columnId.AutoIncrementSeed = -1;
                this.columnId.AutoIncrementStep = -1;
                this.columnId.AllowDBNull = false;
                this.columnName = new global::System.Data.DataColumn("Name", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnName);
                this.columnName.MaxLength = 255;
                this.columnCountryCode = new global::System.Data.DataColumn("CountryCode", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCountryCode);
                this.columnCountryCode.MaxLength = 10;
                this.columnLanguageCode = new global::System.Data.DataColumn("LanguageCode", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLanguageCode);
                this.columnLanguageCode.MaxLength = 10;
                this.columnAlertTemplate = new global::System.Data.DataColumn("AlertTemplate", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAlertTemplate);
                this.columnAlertSubjectPrefix = new global::System.Data.DataColumn("AlertSubjectPrefix", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAlertSubjectPrefix);
                this.columnAlertSubjectPrefix.MaxLength = 255;
                this.columnNewsletterTemplate = new global::System.Data.DataColumn("NewsletterTemplate", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNewsletterTemplate);
                this.columnNewsletterSubjectPrefix = new global::System.Data.DataColumn("NewsletterSubjectPrefix", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNewsletterSubjectPrefix);
                this.columnNewsletterSubjectPrefix.MaxLength = 255;
                this.columnEmailTemplate = new global::System.Data.DataColumn("EmailTemplate", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEmailTemplate);
                this.columnEmailSubjectPrefix = new global::System.Data.DataColumn("EmailSubjectPrefix", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEmailSubjectPrefix);
                this.columnEmailSubjectPrefix.MaxLength = 255;
                // Id is the primary key of EmailSettings.
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnId}, true));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new EmailSettingsRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(EmailSettingsRow); }
        }

        public partial class EmailSettingsRow : global::System.Data.DataRow {
            private EmailSettingsDataTable tableEmailSettings;
            internal EmailSettingsRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableEmailSettings = ((EmailSettingsDataTable)(this.Table));
            }
            public int Id {
                get {
                    try {
                        return ((int)(this[this.tableEmailSettings.IdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Id' in table 'EmailSettings' is DBNull.", e);
                    }
                }
                set { this[this.tableEmailSettings.IdColumn] = value; }
            }
            public string Name {
                get {
                    if (this.IsNameNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableEmailSettings.NameColumn]));
                }
                set { this[this.tableEmailSettings.NameColumn] = value; }
            }
            public string CountryCode {
                get {
                    if (this.IsCountryCodeNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableEmailSettings.CountryCodeColumn]));
                }
                set { this[this.tableEmailSettings.CountryCodeColumn] = value; }
            }
            public string LanguageCode {
                get {
                    if (this.IsLanguageCodeNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableEmailSettings.LanguageCodeColumn]));
                }
                set { this[this.tableEmailSettings.LanguageCodeColumn] = value; }
            }
            /// <summary>
            /// All text properties here return null for DBNull instead of throwing.
            /// </summary>
            public string AlertTemplate {
                get {
                    if (this.IsAlertTemplateNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableEmailSettings.AlertTemplateColumn]));
                }
                set { this[this.tableEmailSettings.AlertTemplateColumn] = value; }
            }
            public string AlertSubjectPrefix {
                get {
                    if (this.IsAlertSubjectPrefixNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableEmailSettings.AlertSubjectPrefixColumn]));
                }
                set { this[this.tableEmailSettings.AlertSubjectPrefixColumn] = value; }
            }
            public string NewsletterTemplate {
                get {
                    if (this.IsNewsletterTemplateNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableEmailSettings.NewsletterTemplateColumn]));
                }
                set { this[this.tableEmailSettings.NewsletterTemplateColumn] = value; }
            }
            public string NewsletterSubjectPrefix {
                get {
                    if (this.IsNewsletterSubjectPrefixNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableEmailSettings.NewsletterSubjectPrefixColumn]));
                }
                set { this[this.tableEmailSettings.NewsletterSubjectPrefixColumn] = value; }
            }
            public string EmailTemplate {
                get {
                    if (this.IsEmailTemplateNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableEmailSettings.EmailTemplateColumn]));
                }
                set { this[this.tableEmailSettings.EmailTemplateColumn] = value; }
            }
            public string EmailSubjectPrefix {
                get {
                    if (this.IsEmailSubjectPrefixNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableEmailSettings.EmailSubjectPrefixColumn]));
                }
                set { this[this.tableEmailSettings.EmailSubjectPrefixColumn] = value; }
            }
            public bool IsNameNull() { return this.IsNull(this.tableEmailSettings.NameColumn); }
            public bool IsCountryCodeNull() { return this.IsNull(this.tableEmailSettings.CountryCodeColumn); }
            public bool IsLanguageCodeNull() { return this.IsNull(this.tableEmailSettings.LanguageCodeColumn); }
            public bool IsAlertTemplateNull() { return this.IsNull(this.tableEmailSettings.AlertTemplateColumn); }
            public bool IsAlertSubjectPrefixNull() { return this.IsNull(this.tableEmailSettings.AlertSubjectPrefixColumn); }
            public bool IsNewsletterTemplateNull() { return this.IsNull(this.tableEmailSettings.NewsletterTemplateColumn); }
            public bool IsNewsletterSubjectPrefixNull() { return this.IsNull(this.tableEmailSettings.NewsletterSubjectPrefixColumn); }
            public bool IsEmailTemplateNull() { return this.IsNull(this.tableEmailSettings.EmailTemplateColumn); }
            public bool IsEmailSubjectPrefixNull() { return this.IsNull(this.tableEmailSettings.EmailSubjectPrefixColumn); }
        }

        [global::System.Serializable()]
        public partial class KP_EmailSettings_DomainsDataTable : global::System.Data.TypedTableBase<KP_EmailSettings_DomainsRow> {
            /// <summary>
            /// This is a join table of e-mail settings ids and domain ids. Both are required. There
            /// is no key, so duplicate pairs are accepted and Rows.Find is unavailable.
            /// </summary>
            private global::System.Data.DataColumn columnEmailSettingsId;
            private global::System.Data.DataColumn columnDomainId;
            public KP_EmailSettings_DomainsDataTable() {
                this.TableName = "KP_EmailSettings_Domains";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only naming and locale settings.
            /// </summary>
            internal KP_EmailSettings_DomainsDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn EmailSettingsIdColumn { get { return this.columnEmailSettingsId; } }
            public global::System.Data.DataColumn DomainIdColumn { get { return this.columnDomainId; } }
            /// <summary>
            /// The two fields are rebound to the clone.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                KP_EmailSettings_DomainsDataTable cln = ((KP_EmailSettings_DomainsDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new KP_EmailSettings_DomainsDataTable(); }
            internal void InitVars() {
                this.columnEmailSettingsId = base.Columns["EmailSettingsId"];
                this.columnDomainId = base.Columns["DomainId"];
            }
            private void InitClass() {
                this.columnEmailSettingsId = new global::System.Data.DataColumn("EmailSettingsId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEmailSettingsId);
                this.columnEmailSettingsId.AllowDBNull = false;
                this.columnDomainId = new global::System.Data.DataColumn("DomainId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDomainId);
                this.columnDomainId.AllowDBNull = false;
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new KP_EmailSettings_DomainsRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(KP_EmailSettings_DomainsRow); }
        }

        public partial class KP_EmailSettings_DomainsRow : global::System.Data.DataRow {
            private KP_EmailSettings_DomainsDataTable tableKP_EmailSettings_Domains;
            internal KP_EmailSettings_DomainsRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableKP_EmailSettings_Domains = ((KP_EmailSettings_DomainsDataTable)(this.Table));
            }
            /// <summary>
            /// Both ids throw StrongTypingException if they are read before being set.
            /// </summary>
            public int EmailSettingsId {
                get {
                    try {
                        return ((int)(this[this.tableKP_EmailSettings_Domains.EmailSettingsIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'EmailSettingsId' in table 'KP_EmailSettings_Domains' is DBNull.", e);
                    }
                }
                set { this[this.tableKP_EmailSettings_Domains.EmailSettingsIdColumn] = value; }
            }
            public int DomainId {
                get {
                    try {
                        return ((int)(this[this.tableKP_EmailSettings_Domains.DomainIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'DomainId' in table 'KP_EmailSettings_Domains' is DBNull.", e);
                    }
                }
                set { this[this.tableKP_EmailSettings_Domains.DomainIdColumn] = value; }
            }
        }

    }
}

#pragma warning restore 1591
