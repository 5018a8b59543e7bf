// Typed tables of DataSetAseB: columns, types, lengths and nullability as the table adapters use them.
#pragma warning disable 1591

namespace Cylerio.ASE.DAL {

    public partial class DataSetAseB : global::System.Data.DataSet {
        [global::System.Serializable()]
        public partial class Alerts_GisinformationDataTable : global::System.Data.TypedTableBase<Alerts_GisinformationRow> {
            private global::System.Data.DataColumn columnId;
            private global::System.Data.DataColumn columnAlertId;
            private global::System.Data.DataColumn columnGisInformation;
            /// <summary>
            /// InitClass runs between BeginInit and EndInit, so the columns and the key constraint
            /// are set up as one initialization.
            /// </summary>
            public Alerts_GisinformationDataTable() {
                this.TableName = "Alerts_Gisinformation";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            /// <summary>
            /// This constructor copies only name, locale, namespace and prefix. No columns are
            /// created, so the column fields stay null until InitVars runs on a table that has
            /// them.
            /// </summary>
            internal Alerts_GisinformationDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                this.Locale = table.Locale;
                this.Namespace = table.Namespace;
                this.Prefix = table.Prefix;
            }
            public global::System.Data.DataColumn IdColumn { get { return this.columnId; } }
            public global::System.Data.DataColumn AlertIdColumn { get { return this.columnAlertId; } }
            public global::System.Data.DataColumn GisInformationColumn { get { return this.columnGisInformation; } }
            /// <summary>
            /// InitVars re-reads the columns by name, so the clone's fields refer to the clone's
            /// own column objects.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                Alerts_GisinformationDataTable cln = ((Alerts_GisinformationDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() { return new Alerts_GisinformationDataTable(); }
            internal void InitVars() {
                this.columnId = base.Columns["Id"];
                this.columnAlertId = base.Columns["AlertId"];
                this.columnGisInformation = base.Columns["GisInformation"];
            }
            private void InitClass() {
                this.columnId = new global::System.Data.DataColumn("Id", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnId);
                // A seed and step of -1 number new rows -1, -2, -3 and so on, which keeps their
                // keys apart from any non-negative key already loaded.
                this.columnId.AutoIncrement = true;
                this.columnId.AutoIncrementSeed = -1;
                this.columnId.AutoIncrementStep = -1;
                this.columnId.AllowDBNull = false;
                this.columnAlertId = new global::System.Data.DataColumn("AlertId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAlertId);
                this.columnGisInformation = new global::System.Data.DataColumn("GisInformation", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGisInformation);
                // The final true makes Id the primary key. While constraints are enforced, a
                // second row with the same Id raises ConstraintException.
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnId}, true));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new Alerts_GisinformationRow(builder); }
            protected override global::System.Type GetRowType() { return typeof(Alerts_GisinformationRow); }
        }

        public partial class Alerts_GisinformationRow : global::System.Data.DataRow {
            private Alerts_GisinformationDataTable tableAlerts_Gisinformation;
            internal Alerts_GisinformationRow(global::System.Data.DataRowBuilder rb) : base(rb) {
                this.tableAlerts_Gisinformation = ((Alerts_GisinformationDataTable)(this.Table));
            }
            public int Id {
                get {
                    try {
                        return ((int)(this[this.tableAlerts_Gisinformation.IdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'Id' in table 'Alerts_Gisinformation' is DBNull.", e);
                    }
                }
                set { this[this.tableAlerts_Gisinformation.IdColumn] = value; }
            }
            /// <summary>
            /// AlertId accepts DBNull, so check IsAlertIdNull first. Casting DBNull throws, and the
            /// error is reported as StrongTypingException.
            /// </summary>
            public int AlertId {
                get {
                    try {
                        return ((int)(this[this.tableAlerts_Gisinformation.AlertIdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column 'AlertId' in table 'Alerts_Gisinformation' is DBNull.", e);
                    }
                }
                set { this[this.tableAlerts_Gisinformation.AlertIdColumn] = value; }
            }
            public string GisInformation {
                get {
                    // String columns return null for DBNull instead of throwing.
                    if (this.IsGisInformationNull()) {
                        return null;
                    }
                    return ((string)(this[this.tableAlerts_Gisinformation.GisInformationColumn]));
                }
                set { this[this.tableAlerts_Gisinformation.GisInformationColumn] = value; }
            }
            public bool IsAlertIdNull() { return this.IsNull(this.tableAlerts_Gisinformation.AlertIdColumn); }
            public bool IsGisInformationNull() { return this.IsNull(this.tableAlerts_Gisinformation.GisInformationColumn); }
        }

    }
}

#pragma warning restore 1591
