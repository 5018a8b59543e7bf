// Typed tables of DataSetEAS_2_3: columns, types, lengths and nullability as the table adapters use them.
#pragma warning disable 1591

namespace Cylerio.ASE.DAL {

    public partial class DataSetEAS_2_3 : global::System.Data.DataSet {
        [global::System.Serializable()]
        public partial class SitesDataTable : global::System.Data.TypedTableBase<SitesRow> {
            private global::System.Data.DataColumn columnID;
            private global::System.Data.DataColumn columnMsgServerSiteId;
            private global::System.Data.DataColumn columnSiteName;
            private global::System.Data.DataColumn columnEmailTemplate;
            private global::System.Data.DataColumn columnKeyword;
            private global::System.Data.DataColumn columnSmsAccountId;
            private global::System.Data.DataColumn columnDefaultGroupId;
            private global::System.Data.DataColumn columnDomainId;
            /// <summary>
            /// BeginInit and EndInit bracket InitClass so the columns and the key constraint are
            /// set up as one initialization step.
            /// </summary>
            public SitesDataTable() {
                this.TableName = "Sites";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only name, locale, namespace and prefix; no columns are created here, so the
            /// column fields stay null until InitVars runs against columns added later.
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
            public global::System.Data.DataColumn EmailTemplateColumn { get { return this.columnEmailTemplate; } }
            public global::System.Data.DataColumn KeywordColumn { get { return this.columnKeyword; } }
            public global::System.Data.DataColumn SmsAccountIdColumn { get { return this.columnSmsAccountId; } }
            public global::System.Data.DataColumn DefaultGroupIdColumn { get { return this.columnDefaultGroupId; } }
            public global::System.Data.DataColumn DomainIdColumn { get { return this.columnDomainId; } }
            /// <summary>
            /// base.Clone builds the copy through CreateInstance and copies the schema. InitVars
            /// then points the column fields at the clone's own columns, so the accessors read the
            /// clone rather than this table.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                SitesDataTable cln = ((SitesDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new SitesDataTable(); }
            /// <summary>
            /// Rebinds the column fields by name. A missing name yields a null field rather than an
            /// error, so a renamed column surfaces later as a failure in a row accessor.
            /// </summary>
            internal void InitVars() {
                this.columnID = base.Columns["ID"];
                this.columnMsgServerSiteId = base.Columns["MsgServerSiteId"];
                this.columnSiteName = base.Columns["SiteName"];
                this.columnEmailTemplate = base.Columns["EmailTemplate"];
                this.columnKeyword = base.Columns["Keyword"];
                this.columnSmsAccountId = base.Columns["SmsAccountId"];
                this.columnDefaultGroupId = base.Columns["DefaultGroupId"];
                this.columnDomainId = base.Columns["DomainId"];
            }
            private void InitClass() {
                // MappingType.Element writes each column as an XML child element when the DataSet
                // is serialized.
                this.columnID = new global::System.Data.DataColumn("ID", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnID);
                this.columnID.AutoIncrement = true;
                // Seed and step of -1 number locally added rows -1, -2, -3 and so on, so they
                // never share an ID with rows loaded with non-negative IDs until real values are
                // written back.
                this.columnID.AutoIncrementSeed = -1;
                this.columnID.AutoIncrementStep = -1;
                this.columnID.AllowDBNull = false;
                this.columnMsgServerSiteId = new global::System.Data.DataColumn("MsgServerSiteId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMsgServerSiteId);
                this.columnSiteName = new global::System.Data.DataColumn("SiteName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSiteName);
                // SiteName is limited to 255 characters and Keyword to 50; assigning a longer
                // string throws. EmailTemplate has no limit.
                this.columnSiteName.MaxLength = 255;
                this.columnEmailTemplate = new global::System.Data.DataColumn("EmailTemplate", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEmailTemplate);
                this.columnKeyword = new global::System.Data.DataColumn("Keyword", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnKeyword);
                this.columnKeyword.MaxLength = 50;
                this.columnSmsAccountId = new global::System.Data.DataColumn("SmsAccountId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSmsAccountId);
                this.columnDefaultGroupId = new global::System.Data.DataColumn("DefaultGroupId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDefaultGroupId);
                this.columnDomainId = new global::System.Data.DataColumn("DomainId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDomainId);
                // The final true makes ID the table's primary key, so adding a second row with an
                // existing ID throws ConstraintException.
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnID}, true));
            }
            /// <summary>
            /// Makes every row this table creates a SitesRow, so the typed properties work on rows
            /// from NewRow and from fills.
            /// </summary>
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new SitesRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(SitesRow); }
        }

        public partial class SitesRow : global::System.Data.DataRow {
            private SitesDataTable tableSites;
            /// <summary>
            /// Caches the owning table once so each property can reach its column without looking
            /// it up by name.
            /// </summary>
            internal SitesRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableSites = ((SitesDataTable)(this.Table));
            }
            public int ID {
                get {
                    // A DBNull value fails the int cast; the InvalidCastException is rethrown as
                    // StrongTypingException naming the column. Callers that may meet nulls check
                    // the matching Is...Null method before reading.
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
                    // Nullable string columns return null for DBNull instead of throwing, unlike
                    // the int columns.
                    if (this.IsSiteNameNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSites.SiteNameColumn]));
                }
                set { this[this.tableSites.SiteNameColumn] = value; }
            }
            public string EmailTemplate {
                get {
                    if (this.IsEmailTemplateNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSites.EmailTemplateColumn]));
                }
                set { this[this.tableSites.EmailTemplateColumn] = value; }
            }
            public string Keyword {
                get {
                    if (this.IsKeywordNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableSites.KeywordColumn]));
                }
                set { this[this.tableSites.KeywordColumn] = value; }
            }
            public int SmsAccountId {
                get {
                    try {
                        return ((int)(this[this.tableSites.SmsAccountIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'SmsAccountId' in table 'Sites' is DBNull.", e);
                    }
                }
                set { this[this.tableSites.SmsAccountIdColumn] = value; }
            }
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
            /// ID has no null check of its own because the column disallows DBNull.
            /// </summary>
            public bool IsMsgServerSiteIdNull() { return this.IsNull(this.tableSites.MsgServerSiteIdColumn); }
            public bool IsSiteNameNull() { return this.IsNull(this.tableSites.SiteNameColumn); }
            public bool IsEmailTemplateNull() { return this.IsNull(this.tableSites.EmailTemplateColumn); }
            public bool IsKeywordNull() { return this.IsNull(this.tableSites.KeywordColumn); }
            public bool IsSmsAccountIdNull() { return this.IsNull(this.tableSites.SmsAccountIdColumn); }
        }

        [global::System.Serializable()]
        public partial class KP_SmtpServers_SitesDataTable : global::System.Data.TypedTableBase<KP_SmtpServers_SitesRow> {
            private global::System.Data.DataColumn columnSmtpServerId;
            private global::System.Data.DataColumn columnSiteId;
            public KP_SmtpServers_SitesDataTable() {
                this.TableName = "KP_SmtpServers_Sites";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            internal KP_SmtpServers_SitesDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn SmtpServerIdColumn { get { return this.columnSmtpServerId; } }
            public global::System.Data.DataColumn SiteIdColumn { get { return this.columnSiteId; } }
            public override global::System.Data.DataTable Clone() {
                KP_SmtpServers_SitesDataTable cln = ((KP_SmtpServers_SitesDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new KP_SmtpServers_SitesDataTable(); }
            internal void InitVars() {
                this.columnSmtpServerId = base.Columns["SmtpServerId"];
                this.columnSiteId = base.Columns["SiteId"];
            }
            private void InitClass() {
                this.columnSmtpServerId = new global::System.Data.DataColumn("SmtpServerId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSmtpServerId);
                // Rows with SmtpServerId or SiteId left unset are rejected when they are added to
                // the table, so both values are set before adding.
                this.columnSmtpServerId.AllowDBNull = false;
                this.columnSiteId = new global::System.Data.DataColumn("SiteId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSiteId);
                this.columnSiteId.AllowDBNull = false;
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new KP_SmtpServers_SitesRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(KP_SmtpServers_SitesRow); }
        }

        public partial class KP_SmtpServers_SitesRow : global::System.Data.DataRow {
            private KP_SmtpServers_SitesDataTable tableKP_SmtpServers_Sites;
            internal KP_SmtpServers_SitesRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableKP_SmtpServers_Sites = ((KP_SmtpServers_SitesDataTable)(this.Table));
            }
            public int SmtpServerId {
                get {
                    try {
                        return ((int)(this[this.tableKP_SmtpServers_Sites.SmtpServerIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'SmtpServerId' in table 'KP_SmtpServers_Sites' is DBNull.", e);
                    }
                }
                set { this[this.tableKP_SmtpServers_Sites.SmtpServerIdColumn] = value; }
            }
            /// <summary>
            /// Both columns disallow DBNull, so the StrongTypingException path is reached only for
            /// a row that has been detached or edited outside these checks.
            /// </summary>
            public int SiteId {
                get {
                    try {
                        return ((int)(this[this.tableKP_SmtpServers_Sites.SiteIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'SiteId' in table 'KP_SmtpServers_Sites' is DBNull.", e);
                    }
                }
                set { this[this.tableKP_SmtpServers_Sites.SiteIdColumn] = value; }
            }
        }

    }
}

#pragma warning restore 1591
