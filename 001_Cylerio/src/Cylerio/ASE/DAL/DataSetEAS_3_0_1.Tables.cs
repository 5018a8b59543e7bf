// Typed tables of DataSetEAS_3_0_1: columns, types, lengths and nullability as the table adapters use them.
#pragma warning disable 1591

namespace Cylerio.ASE.DAL {

    public partial class DataSetEAS_3_0_1 : global::System.Data.DataSet {
        [global::System.Serializable()]
        public partial class ASEConfigurationDataTable : global::System.Data.TypedTableBase<ASEConfigurationRow> {
            /// <summary>
            /// Typed table for ASEConfiguration rows. Id is a required, auto-numbered primary key.
            /// ConfigKey and ConfigSection are limited to 255 characters, and ConfigValue has no
            /// limit. The column fields below cache entries of Columns and are set only by
            /// InitClass or InitVars.
            /// </summary>
            private global::System.Data.DataColumn columnId;
            private global::System.Data.DataColumn columnConfigKey;
            private global::System.Data.DataColumn columnConfigValue;
            private global::System.Data.DataColumn columnConfigSection;
            /// <summary>
            /// InitClass must stay between BeginInit and EndInit, so the whole schema, primary key
            /// included, is finished as one unit. Code that works with rows belongs after EndInit.
            /// </summary>
            public ASEConfigurationDataTable() {
                this.TableName = "ASEConfiguration";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// Copies only the name, locale, namespace and prefix of table. No columns are added,
            /// so the column fields stay null until columns exist and InitVars has run.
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
            /// base.Clone builds the copy through CreateInstance, so the copy is of this type.
            /// InitVars then re-reads the column fields by name from the copy's own Columns, so its
            /// typed accessors use the copy's columns and not this table's.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                ASEConfigurationDataTable cln = ((ASEConfigurationDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            /// <summary>
            /// Keeps copies made by the base class typed. Returning a plain DataTable here would
            /// make the cast in Clone throw InvalidCastException.
            /// </summary>
            protected override global::System.Data.DataTable CreateInstance() { return new ASEConfigurationDataTable(); }
            /// <summary>
            /// Lookup is by name, so each string must match the name given in InitClass exactly. An
            /// unknown name leaves its field null.
            /// </summary>
            internal void InitVars() {
                this.columnId = base.Columns["Id"];
                this.columnConfigKey = base.Columns["ConfigKey"];
                this.columnConfigValue = base.Columns["ConfigValue"];
                this.columnConfigSection = base.Columns["ConfigSection"];
            }
            private void InitClass() {
                this.columnId = new global::System.Data.DataColumn("Id", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnId);
                // With seed and step of -1, rows added in memory get Ids -1, -2, -3 and so on.
                // These always differ from any zero or positive Id.
                this.columnId.AutoIncrement = true;
                this.columnId.AutoIncrementSeed = -1;
                this.columnId.AutoIncrementStep = -1;
                this.columnId.AllowDBNull = false;
                this.columnConfigKey = new global::System.Data.DataColumn("ConfigKey", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnConfigKey);
                // Setting a string longer than 255 characters throws ArgumentException.
                // ConfigSection has the same limit.
                this.columnConfigKey.MaxLength = 255;
                this.columnConfigValue = new global::System.Data.DataColumn("ConfigValue", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnConfigValue);
                this.columnConfigSection = new global::System.Data.DataColumn("ConfigSection", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnConfigSection);
                this.columnConfigSection.MaxLength = 255;
                // The final true makes Id the primary key. A second row with an equal Id throws
                // ConstraintException, and Rows.Find looks rows up by Id.
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnId}, true));
            }
            /// <summary>
            /// Makes NewRow and loaded rows ASEConfigurationRow instances, which the cast in the
            /// row constructor relies on.
            /// </summary>
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new ASEConfigurationRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(ASEConfigurationRow); }
        }

        public partial class ASEConfigurationRow : global::System.Data.DataRow {
            /// <summary>
            /// A row never moves to another table, so the cast to the typed table is done once, in
            /// the constructor.
            /// </summary>
            private ASEConfigurationDataTable tableASEConfiguration;
            internal ASEConfigurationRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableASEConfiguration = ((ASEConfigurationDataTable)(this.Table));
            }
            /// <summary>
            /// No IsIdNull exists because the column rejects DBNull. If the value is DBNull anyway,
            /// the InvalidCastException from the cast is rethrown as StrongTypingException naming
            /// the column.
            /// </summary>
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
            /// String columns return null for DBNull instead of throwing. ConfigValue and
            /// ConfigSection below work the same way.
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
            /// <summary>
            /// These test a column for DBNull without reading its value.
            /// </summary>
            public bool IsConfigKeyNull() { return this.IsNull(this.tableASEConfiguration.ConfigKeyColumn); }
            public bool IsConfigValueNull() { return this.IsNull(this.tableASEConfiguration.ConfigValueColumn); }
            public bool IsConfigSectionNull() { return this.IsNull(this.tableASEConfiguration.ConfigSectionColumn); }
        }

        [global::System.Serializable()]
        public partial class AlertsDataTable : global::System.Data.TypedTableBase<AlertsRow> {
            /// <summary>
            /// Typed table for Alerts rows. Only Id and MessageId are required. Every other column
            /// accepts DBNull, including the DateTime and int columns whose typed getters throw on
            /// it.
            /// </summary>
            private global::System.Data.DataColumn columnId;
            private global::System.Data.DataColumn columnMessageId;
            private global::System.Data.DataColumn columnStatus;
            private global::System.Data.DataColumn columnDate_Time_Start;
            private global::System.Data.DataColumn columnDate_Time_Stop;
            private global::System.Data.DataColumn columnXmlSource;
            private global::System.Data.DataColumn columnAdditionalInformation;
            private global::System.Data.DataColumn columnDomainId;
            private global::System.Data.DataColumn columnProgram;
            private global::System.Data.DataColumn columnOutputEmail;
            private global::System.Data.DataColumn columnOutputSms;
            private global::System.Data.DataColumn columnNumberOfSendEmails;
            private global::System.Data.DataColumn columnNumberOfErrorEmails;
            private global::System.Data.DataColumn columnNumberOfTotalEmails;
            private global::System.Data.DataColumn columnNumberOfSendSmses;
            private global::System.Data.DataColumn columnNumberOfErrorSmses;
            private global::System.Data.DataColumn columnNumberOfTotalSmses;
            public AlertsDataTable() {
                this.TableName = "Alerts";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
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
            public global::System.Data.DataColumn AdditionalInformationColumn { get { return this.columnAdditionalInformation; } }
            public global::System.Data.DataColumn DomainIdColumn { get { return this.columnDomainId; } }
            public global::System.Data.DataColumn ProgramColumn { get { return this.columnProgram; } }
            public global::System.Data.DataColumn OutputEmailColumn { get { return this.columnOutputEmail; } }
            public global::System.Data.DataColumn OutputSmsColumn { get { return this.columnOutputSms; } }
            public global::System.Data.DataColumn NumberOfSendEmailsColumn { get { return this.columnNumberOfSendEmails; } }
            public global::System.Data.DataColumn NumberOfErrorEmailsColumn { get { return this.columnNumberOfErrorEmails; } }
            public global::System.Data.DataColumn NumberOfTotalEmailsColumn { get { return this.columnNumberOfTotalEmails; } }
            public global::System.Data.DataColumn NumberOfSendSmsesColumn { get { return this.columnNumberOfSendSmses; } }
            public global::System.Data.DataColumn NumberOfErrorSmsesColumn { get { return this.columnNumberOfErrorSmses; } }
            public global::System.Data.DataColumn NumberOfTotalSmsesColumn { get { return this.columnNumberOfTotalSmses; } }
            /// <summary>
            /// As in ASEConfigurationDataTable.Clone, the copy's column fields must be re-read from
            /// its own Columns.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                AlertsDataTable cln = ((AlertsDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new AlertsDataTable(); }
            /// <summary>
            /// Each name must match the one used in InitClass, or its field stays null.
            /// </summary>
            internal void InitVars() {
                this.columnId = base.Columns["Id"];
                this.columnMessageId = base.Columns["MessageId"];
                this.columnStatus = base.Columns["Status"];
                this.columnDate_Time_Start = base.Columns["Date_Time_Start"];
                this.columnDate_Time_Stop = base.Columns["Date_Time_Stop"];
                this.columnXmlSource = base.Columns["XmlSource"];
                this.columnAdditionalInformation = base.Columns["AdditionalInformation"];
                this.columnDomainId = base.Columns["DomainId"];
                this.columnProgram = base.Columns["Program"];
                this.columnOutputEmail = base.Columns["OutputEmail"];
                this.columnOutputSms = base.Columns["OutputSms"];
                this.columnNumberOfSendEmails = base.Columns["NumberOfSendEmails"];
                this.columnNumberOfErrorEmails = base.Columns["NumberOfErrorEmails"];
                this.columnNumberOfTotalEmails = base.Columns["NumberOfTotalEmails"];
                this.columnNumberOfSendSmses = base.Columns["NumberOfSendSmses"];
                this.columnNumberOfErrorSmses = base.Columns["NumberOfErrorSmses"];
                this.columnNumberOfTotalSmses = base.Columns["NumberOfTotalSmses"];
            }
            private void InitClass() {
                this.columnId = new global::System.Data.DataColumn("Id", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnId);
                this.columnId.AutoIncrement = true;
                // Alerts added in memory get Ids -1, -2, -3 and so on, as in ASEConfiguration.
                this.columnId.AutoIncrementSeed = -1;
                this.columnId.AutoIncrementStep = -1;
                this.columnId.AllowDBNull = false;
                this.columnMessageId = new global::System.Data.DataColumn("MessageId", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMessageId);
                // Adding a row whose MessageId is DBNull throws NoNullAllowedException. A detached
                // new row can still hold DBNull here, and the getter then returns null.
                this.columnMessageId.AllowDBNull = false;
                this.columnMessageId.MaxLength = 255;
                this.columnStatus = new global::System.Data.DataColumn("Status", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnStatus);
                // 50 characters is well above what GetStatusString produces. The longest value,
                // "Completed", has 9 characters.
                this.columnStatus.MaxLength = 50;
                this.columnDate_Time_Start = new global::System.Data.DataColumn("Date_Time_Start", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDate_Time_Start);
                this.columnDate_Time_Stop = new global::System.Data.DataColumn("Date_Time_Stop", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDate_Time_Stop);
                this.columnXmlSource = new global::System.Data.DataColumn("XmlSource", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnXmlSource);
                this.columnAdditionalInformation = new global::System.Data.DataColumn("AdditionalInformation", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAdditionalInformation);
                this.columnDomainId = new global::System.Data.DataColumn("DomainId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDomainId);
                this.columnProgram = new global::System.Data.DataColumn("Program", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnProgram);
                // A Program value longer than 50 characters throws ArgumentException when set.
                this.columnProgram.MaxLength = 50;
                this.columnOutputEmail = new global::System.Data.DataColumn("OutputEmail", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnOutputEmail);
                this.columnOutputSms = new global::System.Data.DataColumn("OutputSms", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnOutputSms);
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
                // Id is the primary key, so a duplicate Id throws ConstraintException.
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
            /// Both DateTime getters throw StrongTypingException when the value is DBNull. Call
            /// IsDate_Time_StartNull or IsDate_Time_StopNull first.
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
            public string AdditionalInformation {
                get {
                    if (this.IsAdditionalInformationNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableAlerts.AdditionalInformationColumn]));
                }
                set { this[this.tableAlerts.AdditionalInformationColumn] = value; }
            }
            /// <summary>
            /// DomainId accepts DBNull but has no IsDomainIdNull helper. Test it with
            /// IsNull(DomainIdColumn) before reading, because the getter throws
            /// StrongTypingException on DBNull.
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
            /// <summary>
            /// Each of the six counters accepts DBNull and throws StrongTypingException when read
            /// as DBNull. The schema sets no rule tying the sent and error counts to the total.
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
            /// <summary>
            /// Helpers exist only for these columns. DomainId and the six counters must be tested
            /// through IsNull with their column.
            /// </summary>
            public bool IsMessageIdNull() { return this.IsNull(this.tableAlerts.MessageIdColumn); }
            public bool IsStatusNull() { return this.IsNull(this.tableAlerts.StatusColumn); }
            public bool IsDate_Time_StartNull() { return this.IsNull(this.tableAlerts.Date_Time_StartColumn); }
            public bool IsDate_Time_StopNull() { return this.IsNull(this.tableAlerts.Date_Time_StopColumn); }
            public bool IsXmlSourceNull() { return this.IsNull(this.tableAlerts.XmlSourceColumn); }
            public bool IsAdditionalInformationNull() { return this.IsNull(this.tableAlerts.AdditionalInformationColumn); }
            public bool IsProgramNull() { return this.IsNull(this.tableAlerts.ProgramColumn); }
            public bool IsOutputEmailNull() { return this.IsNull(this.tableAlerts.OutputEmailColumn); }
            public bool IsOutputSmsNull() { return this.IsNull(this.tableAlerts.OutputSmsColumn); }
        }

    }
}

#pragma warning restore 1591
