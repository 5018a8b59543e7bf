#pragma warning disable 1591

namespace Cylerio.ASE.DAL {
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class DataSetEAS : global::System.Data.DataSet {
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
		protected override bool ShouldSerializeTables() {
			return false;
		}
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        protected override bool ShouldSerializeRelations() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        protected override void ReadXmlSerializable(global::System.Xml.XmlReader reader) {
            if ((this.DetermineSchemaSerializationMode(reader) == global::System.Data.SchemaSerializationMode.IncludeSchema)) {
                this.Reset();
                global::System.Data.DataSet ds = new global::System.Data.DataSet();
                ds.ReadXml(reader);
                if ((ds.Tables["KP_Sites_Groups"] != null)) {
                    base.Tables.Add(new KP_Sites_GroupsDataTable(ds.Tables["KP_Sites_Groups"]));
                }
                if ((ds.Tables["Groups"] != null)) {
                    base.Tables.Add(new GroupsDataTable(ds.Tables["Groups"]));
                }
                if ((ds.Tables["Emails"] != null)) {
                    base.Tables.Add(new EmailsDataTable(ds.Tables["Emails"]));
                }
                if ((ds.Tables["Sms"] != null)) {
                    base.Tables.Add(new SmsDataTable(ds.Tables["Sms"]));
                }
                if ((ds.Tables["Sites"] != null)) {
                    base.Tables.Add(new SitesDataTable(ds.Tables["Sites"]));
                }
                if ((ds.Tables["SmtpServers"] != null)) {
                    base.Tables.Add(new SmtpServersDataTable(ds.Tables["SmtpServers"]));
                }
                if ((ds.Tables["KP_SmtpServers_Domains"] != null)) {
                    base.Tables.Add(new KP_SmtpServers_DomainsDataTable(ds.Tables["KP_SmtpServers_Domains"]));
                }
                if ((ds.Tables["Alerts"] != null)) {
                    base.Tables.Add(new AlertsDataTable(ds.Tables["Alerts"]));
                }
                if ((ds.Tables["Events"] != null)) {
                    base.Tables.Add(new EventsDataTable(ds.Tables["Events"]));
                }
                if ((ds.Tables["SmsAccounts"] != null)) {
                    base.Tables.Add(new SmsAccountsDataTable(ds.Tables["SmsAccounts"]));
                }
                if ((ds.Tables["SmsLogging"] != null)) {
                    base.Tables.Add(new SmsLoggingDataTable(ds.Tables["SmsLogging"]));
                }
                if ((ds.Tables["EmailConfirmations"] != null)) {
                    base.Tables.Add(new EmailConfirmationsDataTable(ds.Tables["EmailConfirmations"]));
                }
                if ((ds.Tables["SmsConfirmations"] != null)) {
                    base.Tables.Add(new SmsConfirmationsDataTable(ds.Tables["SmsConfirmations"]));
                }
                if ((ds.Tables["ASEConfiguration"] != null)) {
                    base.Tables.Add(new ASEConfigurationDataTable(ds.Tables["ASEConfiguration"]));
                }
                if ((ds.Tables["ASETask"] != null)) {
                    base.Tables.Add(new ASETaskDataTable(ds.Tables["ASETask"]));
                }
                if ((ds.Tables["ActiveOutput"] != null)) {
                    base.Tables.Add(new ActiveOutputDataTable(ds.Tables["ActiveOutput"]));
                }
                if ((ds.Tables["Domains"] != null)) {
                    base.Tables.Add(new DomainsDataTable(ds.Tables["Domains"]));
                }
                if ((ds.Tables["Templates"] != null)) {
                    base.Tables.Add(new TemplatesDataTable(ds.Tables["Templates"]));
                }
                if ((ds.Tables["KP_ASEServers_Templates"] != null)) {
                    base.Tables.Add(new KP_ASEServers_TemplatesDataTable(ds.Tables["KP_ASEServers_Templates"]));
                }
                if ((ds.Tables["ASEServers"] != null)) {
                    base.Tables.Add(new ASEServersDataTable(ds.Tables["ASEServers"]));
                }
                if ((ds.Tables["MSServers"] != null)) {
                    base.Tables.Add(new MSServersDataTable(ds.Tables["MSServers"]));
                }
                if ((ds.Tables["KP_ASEServers_MSServers"] != null)) {
                    base.Tables.Add(new KP_ASEServers_MSServersDataTable(ds.Tables["KP_ASEServers_MSServers"]));
                }
                if ((ds.Tables["BackupASEServers"] != null)) {
                    base.Tables.Add(new BackupASEServersDataTable(ds.Tables["BackupASEServers"]));
                }
                if ((ds.Tables["Smartphone"] != null)) {
                    base.Tables.Add(new SmartphoneDataTable(ds.Tables["Smartphone"]));
                }
                if ((ds.Tables["SmartphoneApps"] != null)) {
                    base.Tables.Add(new SmartphoneAppsDataTable(ds.Tables["SmartphoneApps"]));
                }
                if ((ds.Tables["KP_Smartphones_Groups"] != null)) {
                    base.Tables.Add(new KP_Smartphones_GroupsDataTable(ds.Tables["KP_Smartphones_Groups"]));
                }
                if ((ds.Tables["SmartphoneLocationHistory"] != null)) {
                    base.Tables.Add(new SmartphoneLocationHistoryDataTable(ds.Tables["SmartphoneLocationHistory"]));
                }
                if ((ds.Tables["SocialMediaAccounts"] != null)) {
                    base.Tables.Add(new SocialMediaAccountsDataTable(ds.Tables["SocialMediaAccounts"]));
                }
                if ((ds.Tables["KP_SocialMediaAccounts_Groups"] != null)) {
                    base.Tables.Add(new KP_SocialMediaAccounts_GroupsDataTable(ds.Tables["KP_SocialMediaAccounts_Groups"]));
                }
                if ((ds.Tables["SocialMediaApps"] != null)) {
                    base.Tables.Add(new SocialMediaAppsDataTable(ds.Tables["SocialMediaApps"]));
                }
                if ((ds.Tables["GisInformation"] != null)) {
                    base.Tables.Add(new GisInformationDataTable(ds.Tables["GisInformation"]));
                }
                if ((ds.Tables["EmailSettings"] != null)) {
                    base.Tables.Add(new EmailSettingsDataTable(ds.Tables["EmailSettings"]));
                }
                if ((ds.Tables["KP_EmailSettings_Domains"] != null)) {
                    base.Tables.Add(new KP_EmailSettings_DomainsDataTable(ds.Tables["KP_EmailSettings_Domains"]));
                }
                this.DataSetName = ds.DataSetName;
                this.Prefix = ds.Prefix;
                this.Namespace = ds.Namespace;
                this.Locale = ds.Locale;
                this.CaseSensitive = ds.CaseSensitive;
                this.EnforceConstraints = ds.EnforceConstraints;
                this.Merge(ds, false, global::System.Data.MissingSchemaAction.Add);
                this.InitVars();
            }
            else {
                this.ReadXml(reader);
                this.InitVars();
            }
        }

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        protected override global::System.Xml.Schema.XmlSchema GetSchemaSerializable() {
            global::System.IO.MemoryStream stream = new global::System.IO.MemoryStream();
            this.WriteXmlSchema(new global::System.Xml.XmlTextWriter(stream, null));
            stream.Position = 0;
            return global::System.Xml.Schema.XmlSchema.Read(new global::System.Xml.XmlTextReader(stream), null);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        internal void InitVars() {
            this.InitVars(true);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        internal void InitVars(bool initTable) {
            this.tableKP_Sites_Groups = ((KP_Sites_GroupsDataTable)(base.Tables["KP_Sites_Groups"]));
            if ((initTable == true)) {
                if ((this.tableKP_Sites_Groups != null)) {
                    this.tableKP_Sites_Groups.InitVars();
                }
            }
            this.tableGroups = ((GroupsDataTable)(base.Tables["Groups"]));
            if ((initTable == true)) {
                if ((this.tableGroups != null)) {
                    this.tableGroups.InitVars();
                }
            }
            this.tableEmails = ((EmailsDataTable)(base.Tables["Emails"]));
            if ((initTable == true)) {
                if ((this.tableEmails != null)) {
                    this.tableEmails.InitVars();
                }
            }
            this.tableSms = ((SmsDataTable)(base.Tables["Sms"]));
            if ((initTable == true)) {
                if ((this.tableSms != null)) {
                    this.tableSms.InitVars();
                }
            }
            this.tableSites = ((SitesDataTable)(base.Tables["Sites"]));
            if ((initTable == true)) {
                if ((this.tableSites != null)) {
                    this.tableSites.InitVars();
                }
            }
            this.tableSmtpServers = ((SmtpServersDataTable)(base.Tables["SmtpServers"]));
            if ((initTable == true)) {
                if ((this.tableSmtpServers != null)) {
                    this.tableSmtpServers.InitVars();
                }
            }
            this.tableKP_SmtpServers_Domains = ((KP_SmtpServers_DomainsDataTable)(base.Tables["KP_SmtpServers_Domains"]));
            if ((initTable == true)) {
                if ((this.tableKP_SmtpServers_Domains != null)) {
                    this.tableKP_SmtpServers_Domains.InitVars();
                }
            }
            this.tableAlerts = ((AlertsDataTable)(base.Tables["Alerts"]));
            if ((initTable == true)) {
                if ((this.tableAlerts != null)) {
                    this.tableAlerts.InitVars();
                }
            }
            this.tableEvents = ((EventsDataTable)(base.Tables["Events"]));
            if ((initTable == true)) {
                if ((this.tableEvents != null)) {
                    this.tableEvents.InitVars();
                }
            }
            this.tableSmsAccounts = ((SmsAccountsDataTable)(base.Tables["SmsAccounts"]));
            if ((initTable == true)) {
                if ((this.tableSmsAccounts != null)) {
                    this.tableSmsAccounts.InitVars();
                }
            }
            this.tableSmsLogging = ((SmsLoggingDataTable)(base.Tables["SmsLogging"]));
            if ((initTable == true)) {
                if ((this.tableSmsLogging != null)) {
                    this.tableSmsLogging.InitVars();
                }
            }
            this.tableEmailConfirmations = ((EmailConfirmationsDataTable)(base.Tables["EmailConfirmations"]));
            if ((initTable == true)) {
                if ((this.tableEmailConfirmations != null)) {
                    this.tableEmailConfirmations.InitVars();
                }
            }
            this.tableSmsConfirmations = ((SmsConfirmationsDataTable)(base.Tables["SmsConfirmations"]));
            if ((initTable == true)) {
                if ((this.tableSmsConfirmations != null)) {
                    this.tableSmsConfirmations.InitVars();
                }
            }
            this.tableASEConfiguration = ((ASEConfigurationDataTable)(base.Tables["ASEConfiguration"]));
            if ((initTable == true)) {
                if ((this.tableASEConfiguration != null)) {
                    this.tableASEConfiguration.InitVars();
                }
            }
            this.tableASETask = ((ASETaskDataTable)(base.Tables["ASETask"]));
            if ((initTable == true)) {
                if ((this.tableASETask != null)) {
                    this.tableASETask.InitVars();
                }
            }
            this.tableActiveOutput = ((ActiveOutputDataTable)(base.Tables["ActiveOutput"]));
            if ((initTable == true)) {
                if ((this.tableActiveOutput != null)) {
                    this.tableActiveOutput.InitVars();
                }
            }
            this.tableDomains = ((DomainsDataTable)(base.Tables["Domains"]));
            if ((initTable == true)) {
                if ((this.tableDomains != null)) {
                    this.tableDomains.InitVars();
                }
            }
            this.tableTemplates = ((TemplatesDataTable)(base.Tables["Templates"]));
            if ((initTable == true)) {
                if ((this.tableTemplates != null)) {
                    this.tableTemplates.InitVars();
                }
            }
            this.tableKP_ASEServers_Templates = ((KP_ASEServers_TemplatesDataTable)(base.Tables["KP_ASEServers_Templates"]));
            if ((initTable == true)) {
                if ((this.tableKP_ASEServers_Templates != null)) {
                    this.tableKP_ASEServers_Templates.InitVars();
                }
            }
            this.tableASEServers = ((ASEServersDataTable)(base.Tables["ASEServers"]));
            if ((initTable == true)) {
                if ((this.tableASEServers != null)) {
                    this.tableASEServers.InitVars();
                }
            }
            this.tableMSServers = ((MSServersDataTable)(base.Tables["MSServers"]));
            if ((initTable == true)) {
                if ((this.tableMSServers != null)) {
                    this.tableMSServers.InitVars();
                }
            }
            this.tableKP_ASEServers_MSServers = ((KP_ASEServers_MSServersDataTable)(base.Tables["KP_ASEServers_MSServers"]));
            if ((initTable == true)) {
                if ((this.tableKP_ASEServers_MSServers != null)) {
                    this.tableKP_ASEServers_MSServers.InitVars();
                }
            }
            this.tableBackupASEServers = ((BackupASEServersDataTable)(base.Tables["BackupASEServers"]));
            if ((initTable == true)) {
                if ((this.tableBackupASEServers != null)) {
                    this.tableBackupASEServers.InitVars();
                }
            }
            this.tableSmartphone = ((SmartphoneDataTable)(base.Tables["Smartphone"]));
            if ((initTable == true)) {
                if ((this.tableSmartphone != null)) {
                    this.tableSmartphone.InitVars();
                }
            }
            this.tableSmartphoneApps = ((SmartphoneAppsDataTable)(base.Tables["SmartphoneApps"]));
            if ((initTable == true)) {
                if ((this.tableSmartphoneApps != null)) {
                    this.tableSmartphoneApps.InitVars();
                }
            }
            this.tableKP_Smartphones_Groups = ((KP_Smartphones_GroupsDataTable)(base.Tables["KP_Smartphones_Groups"]));
            if ((initTable == true)) {
                if ((this.tableKP_Smartphones_Groups != null)) {
                    this.tableKP_Smartphones_Groups.InitVars();
                }
            }
            this.tableSmartphoneLocationHistory = ((SmartphoneLocationHistoryDataTable)(base.Tables["SmartphoneLocationHistory"]));
            if ((initTable == true)) {
                if ((this.tableSmartphoneLocationHistory != null)) {
                    this.tableSmartphoneLocationHistory.InitVars();
                }
            }
            this.tableSocialMediaAccounts = ((SocialMediaAccountsDataTable)(base.Tables["SocialMediaAccounts"]));
            if ((initTable == true)) {
                if ((this.tableSocialMediaAccounts != null)) {
                    this.tableSocialMediaAccounts.InitVars();
                }
            }
            this.tableKP_SocialMediaAccounts_Groups = ((KP_SocialMediaAccounts_GroupsDataTable)(base.Tables["KP_SocialMediaAccounts_Groups"]));
            if ((initTable == true)) {
                if ((this.tableKP_SocialMediaAccounts_Groups != null)) {
                    this.tableKP_SocialMediaAccounts_Groups.InitVars();
                }
            }
            this.tableSocialMediaApps = ((SocialMediaAppsDataTable)(base.Tables["SocialMediaApps"]));
            if ((initTable == true)) {
                if ((this.tableSocialMediaApps != null)) {
                    this.tableSocialMediaApps.InitVars();
                }
            }
            this.tableGisInformation = ((GisInformationDataTable)(base.Tables["GisInformation"]));
            if ((initTable == true)) {
                if ((this.tableGisInformation != null)) {
                    this.tableGisInformation.InitVars();
                }
            }
            this.tableEmailSettings = ((EmailSettingsDataTable)(base.Tables["EmailSettings"]));
            if ((initTable == true)) {
                if ((this.tableEmailSettings != null)) {
                    this.tableEmailSettings.InitVars();
                }
            }
            this.tableKP_EmailSettings_Domains = ((KP_EmailSettings_DomainsDataTable)(base.Tables["KP_EmailSettings_Domains"]));
            if ((initTable == true)) {
                if ((this.tableKP_EmailSettings_Domains != null)) {
                    this.tableKP_EmailSettings_Domains.InitVars();
                }
            }
            this.relationGroupsSitesGroups = this.Relations["GroupsSitesGroups"];
            this.relationGroupsEmails = this.Relations["GroupsEmails"];
            this.relationGroupsSms = this.Relations["GroupsSms"];
            this.relationSitesSitesGroups = this.Relations["SitesSitesGroups"];
            this.relationSmtpServers_SmtpServers_Sites = this.Relations["SmtpServers_SmtpServers_Sites"];
            this.relationSites_SmtpServers_Sites = this.Relations["Sites_SmtpServers_Sites"];
            this.relationFK_Domains_Groups = this.Relations["FK_Domains_Groups"];
            this.relationKP_ASEServers_Templates_ASEServers = this.Relations["KP_ASEServers_Templates_ASEServers"];
            this.relationTemplates_KP_ASEServers_Templates = this.Relations["Templates_KP_ASEServers_Templates"];
            this.relationASEServers_KP_ASEServers_MSServers = this.Relations["ASEServers_KP_ASEServers_MSServers"];
            this.relationMSServers_KP_ASEServers_MSServers = this.Relations["MSServers_KP_ASEServers_MSServers"];
            this.relationASEServers_BackupASEServers = this.Relations["ASEServers_BackupASEServers"];
            this.relationASEServers_BackupASEServers1 = this.Relations["ASEServers_BackupASEServers1"];
        }
        
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private void InitClass() {
            this.DataSetName = "DataSetEAS";
            this.Prefix = "";
            this.Namespace = "http://tempuri.org/DataSetEAS.xsd";
            this.EnforceConstraints = true;
            this.SchemaSerializationMode = global::System.Data.SchemaSerializationMode.IncludeSchema;
            this.tableKP_Sites_Groups = new KP_Sites_GroupsDataTable();
            base.Tables.Add(this.tableKP_Sites_Groups);
            this.tableGroups = new GroupsDataTable();
            base.Tables.Add(this.tableGroups);
            this.tableEmails = new EmailsDataTable();
            base.Tables.Add(this.tableEmails);
            this.tableSms = new SmsDataTable();
            base.Tables.Add(this.tableSms);
            this.tableSites = new SitesDataTable();
            base.Tables.Add(this.tableSites);
            this.tableSmtpServers = new SmtpServersDataTable();
            base.Tables.Add(this.tableSmtpServers);
            this.tableKP_SmtpServers_Domains = new KP_SmtpServers_DomainsDataTable();
            base.Tables.Add(this.tableKP_SmtpServers_Domains);
            this.tableAlerts = new AlertsDataTable();
            base.Tables.Add(this.tableAlerts);
            this.tableEvents = new EventsDataTable();
            base.Tables.Add(this.tableEvents);
            this.tableSmsAccounts = new SmsAccountsDataTable();
            base.Tables.Add(this.tableSmsAccounts);
            this.tableSmsLogging = new SmsLoggingDataTable();
            base.Tables.Add(this.tableSmsLogging);
            this.tableEmailConfirmations = new EmailConfirmationsDataTable();
            base.Tables.Add(this.tableEmailConfirmations);
            this.tableSmsConfirmations = new SmsConfirmationsDataTable();
            base.Tables.Add(this.tableSmsConfirmations);
            this.tableASEConfiguration = new ASEConfigurationDataTable();
            base.Tables.Add(this.tableASEConfiguration);
            this.tableASETask = new ASETaskDataTable();
            base.Tables.Add(this.tableASETask);
            this.tableActiveOutput = new ActiveOutputDataTable();
            base.Tables.Add(this.tableActiveOutput);
            this.tableDomains = new DomainsDataTable();
            base.Tables.Add(this.tableDomains);
            this.tableTemplates = new TemplatesDataTable();
            base.Tables.Add(this.tableTemplates);
            this.tableKP_ASEServers_Templates = new KP_ASEServers_TemplatesDataTable();
            base.Tables.Add(this.tableKP_ASEServers_Templates);
            this.tableASEServers = new ASEServersDataTable();
            base.Tables.Add(this.tableASEServers);
            this.tableMSServers = new MSServersDataTable();
            base.Tables.Add(this.tableMSServers);
            this.tableKP_ASEServers_MSServers = new KP_ASEServers_MSServersDataTable();
            base.Tables.Add(this.tableKP_ASEServers_MSServers);
            this.tableBackupASEServers = new BackupASEServersDataTable();
            base.Tables.Add(this.tableBackupASEServers);
            this.tableSmartphone = new SmartphoneDataTable();
            base.Tables.Add(this.tableSmartphone);
            this.tableSmartphoneApps = new SmartphoneAppsDataTable();
            base.Tables.Add(this.tableSmartphoneApps);
            this.tableKP_Smartphones_Groups = new KP_Smartphones_GroupsDataTable();
            base.Tables.Add(this.tableKP_Smartphones_Groups);
            this.tableSmartphoneLocationHistory = new SmartphoneLocationHistoryDataTable();
            base.Tables.Add(this.tableSmartphoneLocationHistory);
            this.tableSocialMediaAccounts = new SocialMediaAccountsDataTable();
            base.Tables.Add(this.tableSocialMediaAccounts);
            this.tableKP_SocialMediaAccounts_Groups = new KP_SocialMediaAccounts_GroupsDataTable();
            base.Tables.Add(this.tableKP_SocialMediaAccounts_Groups);
            this.tableSocialMediaApps = new SocialMediaAppsDataTable();
            base.Tables.Add(this.tableSocialMediaApps);
            this.tableGisInformation = new GisInformationDataTable();
            base.Tables.Add(this.tableGisInformation);
            this.tableEmailSettings = new EmailSettingsDataTable();
            base.Tables.Add(this.tableEmailSettings);
            this.tableKP_EmailSettings_Domains = new KP_EmailSettings_DomainsDataTable();
            base.Tables.Add(this.tableKP_EmailSettings_Domains);
            this.relationGroupsSitesGroups = new global::System.Data.DataRelation("GroupsSitesGroups", new global::System.Data.DataColumn[] {
                        this.tableGroups.IDColumn}, new global::System.Data.DataColumn[] {
                        this.tableKP_Sites_Groups.GroupIdColumn}, false);
            this.Relations.Add(this.relationGroupsSitesGroups);
            this.relationGroupsEmails = new global::System.Data.DataRelation("GroupsEmails", new global::System.Data.DataColumn[] {
                        this.tableGroups.IDColumn}, new global::System.Data.DataColumn[] {
                        this.tableEmails.GroupIdColumn}, false);
            this.Relations.Add(this.relationGroupsEmails);
            this.relationGroupsSms = new global::System.Data.DataRelation("GroupsSms", new global::System.Data.DataColumn[] {
                        this.tableGroups.IDColumn}, new global::System.Data.DataColumn[] {
                        this.tableSms.GroupIdColumn}, false);
            this.Relations.Add(this.relationGroupsSms);
            this.relationSitesSitesGroups = new global::System.Data.DataRelation("SitesSitesGroups", new global::System.Data.DataColumn[] {
                        this.tableSites.IDColumn}, new global::System.Data.DataColumn[] {
                        this.tableKP_Sites_Groups.SiteIdColumn}, false);
            this.Relations.Add(this.relationSitesSitesGroups);
            this.relationSmtpServers_SmtpServers_Sites = new global::System.Data.DataRelation("SmtpServers_SmtpServers_Sites", new global::System.Data.DataColumn[] {
                        this.tableSmtpServers.IDColumn}, new global::System.Data.DataColumn[] {
                        this.tableKP_SmtpServers_Domains.SmtpServerIdColumn}, false);
            this.Relations.Add(this.relationSmtpServers_SmtpServers_Sites);
            this.relationSites_SmtpServers_Sites = new global::System.Data.DataRelation("Sites_SmtpServers_Sites", new global::System.Data.DataColumn[] {
                        this.tableSites.IDColumn}, new global::System.Data.DataColumn[] {
                        this.tableKP_SmtpServers_Domains.DomainIdColumn}, false);
            this.Relations.Add(this.relationSites_SmtpServers_Sites);
            this.relationFK_Domains_Groups = new global::System.Data.DataRelation("FK_Domains_Groups", new global::System.Data.DataColumn[] {
                        this.tableDomains.IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableGroups.DomainIdColumn}, false);
            this.Relations.Add(this.relationFK_Domains_Groups);
            this.relationKP_ASEServers_Templates_ASEServers = new global::System.Data.DataRelation("KP_ASEServers_Templates_ASEServers", new global::System.Data.DataColumn[] {
                        this.tableASEServers.IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableKP_ASEServers_Templates.ServerNameIdColumn}, false);
            this.Relations.Add(this.relationKP_ASEServers_Templates_ASEServers);
            this.relationTemplates_KP_ASEServers_Templates = new global::System.Data.DataRelation("Templates_KP_ASEServers_Templates", new global::System.Data.DataColumn[] {
                        this.tableTemplates.IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableKP_ASEServers_Templates.TemplateIdColumn}, false);
            this.Relations.Add(this.relationTemplates_KP_ASEServers_Templates);
            this.relationASEServers_KP_ASEServers_MSServers = new global::System.Data.DataRelation("ASEServers_KP_ASEServers_MSServers", new global::System.Data.DataColumn[] {
                        this.tableASEServers.IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableKP_ASEServers_MSServers.ServerNameIdColumn}, false);
            this.Relations.Add(this.relationASEServers_KP_ASEServers_MSServers);
            this.relationMSServers_KP_ASEServers_MSServers = new global::System.Data.DataRelation("MSServers_KP_ASEServers_MSServers", new global::System.Data.DataColumn[] {
                        this.tableMSServers.IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableKP_ASEServers_MSServers.MSServerIdColumn}, false);
            this.Relations.Add(this.relationMSServers_KP_ASEServers_MSServers);
            this.relationASEServers_BackupASEServers = new global::System.Data.DataRelation("ASEServers_BackupASEServers", new global::System.Data.DataColumn[] {
                        this.tableASEServers.IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableBackupASEServers.ServerNameIdColumn}, false);
            this.Relations.Add(this.relationASEServers_BackupASEServers);
            this.relationASEServers_BackupASEServers1 = new global::System.Data.DataRelation("ASEServers_BackupASEServers1", new global::System.Data.DataColumn[] {
                        this.tableASEServers.IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableBackupASEServers.BackupServerNameIdColumn}, false);
            this.Relations.Add(this.relationASEServers_BackupASEServers1);
        }
        
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeKP_Sites_Groups() {
            return false;
        }
        
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeGroups() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeEmails() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeSms() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeSites() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeSmtpServers() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeKP_SmtpServers_Domains() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private bool ShouldSerializeAlerts() {
            return false;
        }
    }
}

#pragma warning restore 1591
