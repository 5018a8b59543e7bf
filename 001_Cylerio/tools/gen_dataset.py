#!/usr/bin/env python3
"""Writes the typed tables of DataSetEAS (and the older layouts the upgrade steps use) from the
column lists below: name, type, length, flags (K = auto-increment primary key, N = not null).
The Designer file holds only the DataSet's methods; this gives the nested tables and rows."""
import sys

T = {'i': 'int', 's': 'string', 'd': 'double', 'b': 'bool', 't': 'global::System.DateTime'}

def c(name, typ='i', length=-1, flags=''):
    return (name, typ, length, flags)

CONTACT = [c('ID', 'i', flags='K'), c('GroupId', 'i', flags='N')]
GEO = [c('Latitude', 'd'), c('Longitude', 'd')]
LANG = [c('CountryCode', 's', 10), c('LanguageCode', 's', 10)]

EAS = [
    ('KP_Sites_Groups', [c('SiteId', flags='N'), c('GroupId', flags='N')]),
    ('Groups', [c('ID', flags='K'), c('GroupName', 's', 255), c('Description', 's'), c('Alias'), c('DomainId'), c('ProgramType', 's', 50)]),
    ('Emails', CONTACT + [c('EmailAddress', 's', 255, 'N'), c('UserId'), c('Description', 's')] + GEO + LANG + [c('UniqueIdentifier_', 's', 255)]),
    ('Sms', CONTACT + [c('GSMNumber', 's', 50, 'N'), c('UserId'), c('Description', 's')] + GEO + LANG + [c('UniqueIdentifier_', 's', 255)]),
    ('Sites', [c('ID', flags='K'), c('MsgServerSiteId'), c('SiteName', 's', 255), c('DefaultGroupId'), c('DefaultGroupMsId'), c('DefaultGroupAsId'), c('DomainId'), c('Email', 'b'), c('Sms', 'b'), c('Smartphone', 'b'), c('EnableSocialMedia', 'b')]),
    ('SmtpServers', [c('ID', flags='K'), c('SmtpServerName', 's', 255), c('SmtpServer', 's', 255), c('SmtpPort'), c('SmtpAut', 'b'), c('SmtpUsername', 's', 255), c('SmtpPassword', 's', 255), c('MailFrom', 's', 255), c('Alias'), c('SmtpDefault', 'b')]),
    ('KP_SmtpServers_Domains', [c('SmtpServerId', flags='N'), c('DomainId', flags='N')]),
    ('Alerts', [c('Id', flags='K'), c('MessageId', 's', 255, 'N'), c('Status', 's', 50), c('Date_Time_Start', 't'), c('Date_Time_Stop', 't'), c('XmlSource', 's'), c('DomainId'), c('Program', 's', 50), c('OutputEmail', 's'), c('OutputSms', 's'), c('OutputSmartphone', 's'), c('GisInformation', 's'), c('SmsAccountId'), c('SmsAccountFrom', 's', 255)]
        + [c('NumberOf%s%s' % (k, o)) for o in ('Emails', 'Smses', 'Iphones', 'Androids', 'WindowsPhones', 'WindowsApps', 'SocialMedia') for k in ('Send', 'Error', 'Total')]),
    ('Events', [c('Id', flags='K'), c('AlertId', 's', 255), c('Kind', 's', 255), c('Description', 's'), c('DateTimeEvent', 't')]),
    ('SmsAccounts', [c('Id', flags='K'), c('AccountName', 's', 255), c('Provider'), c('AccountUserName', 's', 255), c('AccountPassword', 's', 255), c('AccountFrom', 's', 255), c('AccountParameters', 's'), c('MaximumNumberOfSms'), c('Alias'), c('DomainId')]),
    ('SmsLogging', [c('Id', flags='K'), c('GroupAlias'), c('UrlInfo', 's'), c('Date_Time', 't')]),
    ('EmailConfirmations', CONTACT + [c('EmailAddress', 's', 255, 'N'), c('UserId'), c('Description', 's')] + GEO + LANG + [c('EmailGuid', 's', 50), c('Date_Time', 't')]),
    ('SmsConfirmations', [c('GroupId', flags='N'), c('GSMNumber', 's', 50, 'N'), c('UserId'), c('Description', 's')] + GEO + LANG + [c('Keyword', 's', 50), c('Date_Time', 't')]),
    ('ASEConfiguration', [c('Id', flags='K'), c('ConfigKey', 's', 255), c('ConfigValue', 's'), c('ConfigSection', 's', 255)]),
    ('ASETask', [c('Id', flags='K'), c('AlertId', flags='N'), c('ServerName', 's', 255), c('ServerConnection', 's', 255), c('Status', 's', 50), c('Task', 's', 50)]),
    ('ActiveOutput', [c('AlertId', flags='N'), c('Kind', 's', 50), c('KindId'), c('AseId')]),
    ('Domains', [c('Id', flags='K'), c('MsgServerDomainId'), c('MsgServerDomainName', 's', 255), c('SmsAccountId'), c('DefaultDomainEmailSettingsId')]),
    ('Templates', [c('Id', flags='K'), c('Identifier'), c('Path', 's'), c('Kind', 's', 50)] + LANG),
    ('KP_ASEServers_Templates', [c('ServerNameId', flags='N'), c('TemplateId', flags='N')]),
    ('ASEServers', [c('Id', flags='K'), c('ServerName', 's', 255), c('IpAddress', 's', 255), c('ServerPort')]),
    ('MSServers', [c('Id', flags='K'), c('Name', 's', 255), c('Url', 's')]),
    ('KP_ASEServers_MSServers', [c('ServerNameId', flags='N'), c('MSServerId', flags='N'), c('ServerIndex')]),
    ('BackupASEServers', [c('ServerNameId', flags='N'), c('BackupServerNameId', flags='N'), c('ServerIndex')]),
    ('Smartphone', [c('Id', flags='K'), c('Latitude', 'd'), c('Longitude', 'd'), c('Radius', 'd'), c('Description', 's')] + LANG
        + [c('Kind', 's', 50), c('SmartphoneUniqueIdentifier', 's', 255), c('DeviceId', 's', 255), c('DeviceName', 's', 255), c('AppId', 's', 255), c('AppVersion', 's', 50), c('PushId', 's'),
           c('CreationDateTime', 't'), c('LocationDateTime', 't'), c('LastTimeUpdated', 't'), c('NumberOfFails'), c('SmartphoneAppName', 's', 255)]),
    ('SmartphoneApps', [c('Id', flags='K'), c('Alias'), c('SmartphoneAppName', 's', 255), c('IphoneCertificate', 's'), c('IphonePassword', 's', 255), c('AndroidApiKey', 's', 255), c('WindowsPackageSID', 's', 255), c('WindowsCrypticKey', 's', 255), c('UniqueAppName', 's', 255)]),
    ('KP_Smartphones_Groups', [c('SmartphoneId', flags='N'), c('GroupId', flags='N')]),
    ('SmartphoneLocationHistory', [c('Id', flags='K'), c('SmartphoneId', flags='N'), c('Latitude', 'd'), c('Longitude', 'd'), c('LocationDateTime', 't')]),
    ('SocialMediaAccounts', [c('Id', flags='K'), c('SocialMediaAppId'), c('AccountName', 's', 255)]),
    ('KP_SocialMediaAccounts_Groups', [c('SocialMediaAccountId', flags='N'), c('GroupId', flags='N')]),
    ('SocialMediaApps', [c('Id', flags='K'), c('Name', 's', 255)]),
    ('GisInformation', [c('Id', flags='K'), c('Name', 's', 255), c('Kind', 's', 50), c('KindId'), c('Latitude', 'd'), c('Longitude', 'd'), c('Radius', 'd')]),
    ('EmailSettings', [c('Id', flags='K'), c('Name', 's', 255)] + LANG + [c('AlertTemplate', 's'), c('AlertSubjectPrefix', 's', 255), c('NewsletterTemplate', 's'), c('NewsletterSubjectPrefix', 's', 255), c('EmailTemplate', 's'), c('EmailSubjectPrefix', 's', 255)]),
    ('KP_EmailSettings_Domains', [c('EmailSettingsId', flags='N'), c('DomainId', flags='N')]),
]

EAS_3_0_1 = [
    ('ASEConfiguration', [c('Id', flags='K'), c('ConfigKey', 's', 255), c('ConfigValue', 's'), c('ConfigSection', 's', 255)]),
    ('Alerts', [c('Id', flags='K'), c('MessageId', 's', 255, 'N'), c('Status', 's', 50), c('Date_Time_Start', 't'), c('Date_Time_Stop', 't'), c('XmlSource', 's'), c('AdditionalInformation', 's'), c('DomainId'), c('Program', 's', 50), c('OutputEmail', 's'), c('OutputSms', 's')]
        + [c('NumberOf%s%s' % (k, o)) for o in ('Emails', 'Smses') for k in ('Send', 'Error', 'Total')]),
]
EAS_2_3 = [
    ('Sites', [c('ID', flags='K'), c('MsgServerSiteId'), c('SiteName', 's', 255), c('EmailTemplate', 's'), c('Keyword', 's', 50), c('SmsAccountId'), c('DefaultGroupId'), c('DomainId')]),
    ('KP_SmtpServers_Sites', [c('SmtpServerId', flags='N'), c('SiteId', flags='N')]),
]
ASEB = [
    ('Alerts_Gisinformation', [c('Id', flags='K'), c('AlertId'), c('GisInformation', 's')]),
]


def table(name, cols, out):
    tn, rn = name + 'DataTable', name + 'Row'
    w = out.append
    w('        [global::System.Serializable()]')
    w('        public partial class %s : global::System.Data.TypedTableBase<%s> {' % (tn, rn))
    for col in cols:
        w('            private global::System.Data.DataColumn column%s;' % col[0])
    w('            public %s() {' % tn)
    w('                this.TableName = "%s";' % name)
    w('                this.BeginInit();')
    w('                this.InitClass();')
    w('                this.EndInit();')
    w('            }')
    w('            internal %s(global::System.Data.DataTable table) {' % tn)
    w('                this.TableName = table.TableName;')
    w('                this.Locale = table.Locale;')
    w('                this.Namespace = table.Namespace;')
    w('                this.Prefix = table.Prefix;')
    w('            }')
    for col in cols:
        w('            public global::System.Data.DataColumn %sColumn { get { return this.column%s; } }' % (col[0], col[0]))
    w('            public int Count { get { return this.Rows.Count; } }')
    w('            public %s this[int index] { get { return ((%s)(this.Rows[index])); } }' % (rn, rn))
    w('            public override global::System.Data.DataTable Clone() {')
    w('                %s cln = ((%s)(base.Clone()));' % (tn, tn))
    w('                cln.InitVars();')
    w('                return cln;')
    w('            }')
    w('            protected override global::System.Data.DataTable CreateInstance() { return new %s(); }' % tn)
    w('            internal void InitVars() {')
    for col in cols:
        w('                this.column%s = base.Columns["%s"];' % (col[0], col[0]))
    w('            }')
    w('            private void InitClass() {')
    keys = []
    for name_, typ, length, flags in cols:
        w('                this.column%s = new global::System.Data.DataColumn("%s", typeof(%s), null, global::System.Data.MappingType.Element);' % (name_, name_, T[typ]))
        w('                base.Columns.Add(this.column%s);' % name_)
        if 'K' in flags:
            keys.append(name_)
            w('                this.column%s.AutoIncrement = true;' % name_)
            w('                this.column%s.AutoIncrementSeed = -1;' % name_)
            w('                this.column%s.AutoIncrementStep = -1;' % name_)
        if 'K' in flags or 'N' in flags:
            w('                this.column%s.AllowDBNull = false;' % name_)
        if typ == 's' and length > 0:
            w('                this.column%s.MaxLength = %d;' % (name_, length))
    if keys:
        w('                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.column%s}, true));' % keys[0])
    w('            }')
    w('            public %s New%s() { return ((%s)(this.NewRow())); }' % (rn, rn, rn))
    w('            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) { return new %s(builder); }' % rn)
    w('            protected override global::System.Type GetRowType() { return typeof(%s); }' % rn)
    w('        }')
    w('')
    w('        public partial class %s : global::System.Data.DataRow {' % rn)
    w('            private %s table%s;' % (tn, name))
    w('            internal %s(global::System.Data.DataRowBuilder rb) : base(rb) {' % rn)
    w('                this.table%s = ((%s)(this.Table));' % (name, tn))
    w('            }')
    for name_, typ, length, flags in cols:
        ct = T[typ]
        w('            public %s %s {' % (ct, name_))
        w('                get {')
        if typ == 's':
            w('                    if (this.Is%sNull()) {' % name_)
            w('                        return null;')
            w('                    }')
            w('                    return ((string)(this[this.table%s.%sColumn]));' % (name, name_))
        else:
            w('                    try {')
            w('                        return ((%s)(this[this.table%s.%sColumn]));' % (ct, name, name_))
            w('                    }')
            w('                    catch (global::System.InvalidCastException e) {')
            w('                        throw new global::System.Data.StrongTypingException("The value for column \'%s\' in table \'%s\' is DBNull.", e);' % (name_, name))
            w('                    }')
        w('                }')
        w('                set { this[this.table%s.%sColumn] = value; }' % (name, name_))
        w('            }')
    for name_, typ, length, flags in cols:
        w('            public bool Is%sNull() { return this.IsNull(this.table%s.%sColumn); }' % (name_, name, name_))
        w('            public void Set%sNull() { this[this.table%s.%sColumn] = global::System.Convert.DBNull; }' % (name_, name, name_))
    w('        }')
    w('')


def dataset(cls, tables, designer):
    out = ['// Typed tables of %s: columns, types, lengths and nullability as the table adapters use them.' % cls,
           '// Written by 001_Cylerio/tools/gen_dataset.py; the DataSet\'s own methods are in the Designer file.' if designer else '// Written by 001_Cylerio/tools/gen_dataset.py.',
           '#pragma warning disable 1591', '', 'namespace Cylerio.ASE.DAL {', '']
    out.append('    public partial class %s : global::System.Data.DataSet {' % cls)
    if designer:
        for name, cols in tables:
            out.append('        private %sDataTable table%s;' % (name, name))
        for rel in ['GroupsSitesGroups', 'GroupsEmails', 'GroupsSms', 'SitesSitesGroups', 'SmtpServers_SmtpServers_Sites', 'Sites_SmtpServers_Sites',
                    'FK_Domains_Groups', 'KP_ASEServers_Templates_ASEServers', 'Templates_KP_ASEServers_Templates', 'ASEServers_KP_ASEServers_MSServers',
                    'MSServers_KP_ASEServers_MSServers', 'ASEServers_BackupASEServers', 'ASEServers_BackupASEServers1']:
            out.append('        private global::System.Data.DataRelation relation%s;' % rel)
        out.append('')
        out.append('        public %s() {' % cls)
        out.append('            this.BeginInit();')
        out.append('            this.InitClass();')
        out.append('            this.EndInit();')
        out.append('        }')
        out.append('')
    for name, cols in tables:
        table(name, cols, out)
    out.append('    }')
    out.append('}')
    out.append('')
    out.append('#pragma warning restore 1591')
    return '\n'.join(out) + '\n'


if __name__ == '__main__':
    d = sys.argv[1]
    for cls, tables, designer in (('DataSetEAS', EAS, True), ('DataSetEAS_3_0_1', EAS_3_0_1, False), ('DataSetEAS_2_3', EAS_2_3, False), ('DataSetAseB', ASEB, False)):
        with open('%s/%s.Tables.cs' % (d, cls), 'w', newline='\n') as f:
            f.write(dataset(cls, tables, designer))
