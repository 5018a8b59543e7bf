/*
 * Exercises the alert service's data access through DatabaseManager's table adapters, in the order
 * a running service uses them. Each test builds its own database with AseDalTests.CreateDatabase
 * and inserts rows through InsertAndReturnId and link-table Insert calls. It feeds the returned
 * ids into later queries, so the order of the inserts within a test matters. AlertRunBookkeeping
 * follows one alert from insert through the Initiate-to-Running step, the split of active outputs
 * between servers, sent and failed counts, the summary event and completion. The other tests cover
 * contacts looked up by group, site and domain, smartphones with GIS data, pending confirmations,
 * and configuration and server topology.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DAL;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.ASE.DataModel.Smartphones;
using SmsContact = Cylerio.ASE.DataModel.Sms.Sms;
using MySql.Data.MySqlClient;
using Xunit;

namespace Cylerio.Tests
{
    /// <summary>
    /// 001_Cylerio jobs through the DatabaseManager's adapters, as the alert service calls them.
    /// </summary>
    public class AseJobsTests
    {
        /// <summary>
        /// Writes the alert with XmlSerializer into a string; the result fills the alert's
        /// XmlSource before it is inserted.
        /// </summary>
        private static string Serialize(Alert alert)
        {
            var writer = new StringWriter();
            new XmlSerializer(typeof(Alert)).Serialize(writer, alert);
            return writer.ToString();
        }

        [Fact]
        public void AlertRunBookkeeping()
        {
            string connectionString;
            DatabaseManager db = AseDalTests.CreateDatabase(out connectionString);
            // Value throws when the insert returned null, so a failed insert stops the test at its
            // setup.
            int groupId = db.GroupsTableAdapter.InsertAndReturnId("Group", null, null, null, ProgramType.All).Value;
            int email1 = db.EmailsTableAdapter.InsertAndReturnId(new Email(-1, null, null, null, null, "CH", "de", groupId, null, "a@example.org")).Value;
            int email2 = db.EmailsTableAdapter.InsertAndReturnId(new Email(-1, null, null, null, null, "CH", "de", groupId, null, "b@example.org")).Value;

            // The start time carries 123 milliseconds. It is read back below without them, so the
            // stored value keeps whole seconds only.
            var alert = new Alert { MessageId = "M-1", Status = AlertStatus.Running, Program = ProgramType.AS, DomainId = 3, DateTimeStart = new DateTime(2024, 5, 1, 10, 0, 0, 123),
                                    OutputEmail = "mail text", OutputSms = "sms text", OutputSmartphone = "push text" };
            // XmlSource is set after the other fields, so the XML holds their values.
            alert.XmlSource = Serialize(alert);
            // The id from the insert is put back on the object, since every later call addresses
            // the alert by it.
            alert.Id = db.AlertsTableAdapter.InsertAndReturnIdQuery(alert).Value;
            // One call inserts both active outputs and returns the row count, 2.
            Assert.Equal(2, db.ActiveOutputTableAdapter.InsertQuery(new[] { new ActiveOutput { AlertId = alert.Id, Kind = OutputType.Email, KindId = email1 },
                                                                            new ActiveOutput { AlertId = alert.Id, Kind = OutputType.Email, KindId = email2 } }));
            // The primary task's id is kept for the Running task below and for completing it
            // later.
            int primary = db.AseTaskTableAdapter.InsertAndReturnId(new ASETask(0, alert.Id, "ase1", "tcp://ase1", TaskType.Primary, AseTaskStatus.Initiate)).Value;
            // A backup task on ase2, so ase1 has only the primary as a task.
            db.AseTaskTableAdapter.InsertAndReturnId(new ASETask(0, alert.Id, "ase2", null, TaskType.Backup, AseTaskStatus.Initiate));

            // Initiate -> Running: totals, GIS and the primary task in one transaction.
            alert.CountOfEmails.Total = 2;
            // Set before the transition so it is written with it; it is read back as GisItemXml
            // below.
            alert.GisItemXml = "<Area/>";
            // The task passed in has the primary task's id and status Running, and the stored task
            // then reads Running.
            db.ChangeFromInitiateToRunning(alert, new ASETask(primary, alert.Id, "ase1", "tcp://ase1", TaskType.Primary, AseTaskStatus.Running));
            Assert.Equal(AseTaskStatus.Running, db.AseTaskTableAdapter.GetTask(alert.Id, "ase1", TaskType.Primary).Status);
            AlertMessageBase stored = db.AlertsTableAdapter.GetAlert(alert.Id);
            // GetAlert returns the base type; IsType checks the stored row comes back as exactly
            // an Alert.
            Assert.IsType<Alert>(stored);
            Assert.Equal(new object[] { "M-1", AlertStatus.Running, 2, "<Area/>", new DateTime(2024, 5, 1, 10, 0, 0) },
                         new object[] { stored.MessageId, stored.Status, stored.CountOfEmails.Total, stored.GisItemXml, stored.DateTimeStart });

            // Active outputs: one handed to server 7, the other to 8, then read back by the e-mail sender.
            Assert.Equal(2, db.ActiveOutputTableAdapter.GetNumberOfRows(alert.Id, OutputType.Email));
            // Hands at most 1 of the 2 unassigned e-mail outputs to server 7 and returns 1.
            Assert.Equal(1, db.ActiveOutputTableAdapter.UpdateAseId(alert.Id, OutputType.Email, 7, 1));
            Assert.Equal(new List<int> { 7 }, db.ActiveOutputTableAdapter.GetAseServerIdsFromActiveOutput(alert.Id, OutputType.Email));
            // Asks for up to 5 rows for server 8 but gets 1, because the row already on server 7
            // is skipped. The count is an upper bound, and the server ids end as 7 and 8.
            Assert.Equal(1, db.ActiveOutputTableAdapter.UpdateAseId(alert.Id, OutputType.Email, 8, 5));
            Assert.Equal(new List<int> { 7, 8 }, db.ActiveOutputTableAdapter.GetAseServerIdsFromActiveOutput(alert.Id, OutputType.Email).OrderBy(id => id).ToList());
            // With a server id, only the addresses of that server's outputs come back; without
            // one, both.
            Assert.Single(db.EmailsTableAdapter.GetEmailListByActiveOutputIdList(alert.Id, 7));
            Assert.Equal(2, db.EmailsTableAdapter.GetEmailListByActiveOutputIdList(alert.Id).Count);
            // Deletes the active output of server 7 only.
            Assert.Equal(1, db.ActiveOutputTableAdapter.DeleteQuery(alert.Id, OutputType.Email, 7, null));

            // Counts of sent and failed outputs add up.
            db.AlertsTableAdapter.UpdateCountsQuery(1, 0, alert.Id, OutputType.Email);
            // Counts add up across calls: after (1, 0) and (0, 1), Send is 1 and Failed is 1.
            // Total stays the 2 set in the transition.
            db.AlertsTableAdapter.UpdateCountsQuery(0, 1, alert.Id, OutputType.Email);
            // Looks the alert up by MessageId rather than by its id.
            stored = db.AlertsTableAdapter.GetAlertByMessageId_("M-1");
            Assert.Equal(new[] { 1, 1, 2 }, new[] { stored.CountOfEmails.Send, stored.CountOfEmails.Failed, stored.CountOfEmails.Total });

            // The summary event is inserted once, then updated.
            Assert.Equal(1, db.UpdateEvent("M-1"));
            // The second call also returns 1, but the table still holds one event, so it updated
            // the first.
            Assert.Equal(1, db.UpdateEvent("M-1"));
            Event summary = Assert.Single(db.EventsTableAdapter.GetAllEvents());
            Assert.Equal("Global", summary.Kind);
            // The description is built from the counts: 1 sent, 1 failed, of the total 2.
            Assert.StartsWith("Alert Finished: Emails: 1 sent, 1 failed of 2", summary.Description);

            // Tasks that are not complete, per server.
            Assert.Single(db.AseTaskTableAdapter.GetIncompleteTasks("ase1"));
            Assert.Equal(1, db.AseTaskTableAdapter.ChangeStatusAseTask(primary, AseTaskStatus.Complete));
            // Once the primary task is complete, none is left for ase1, and the result is null
            // rather than an empty list.
            Assert.Null(db.AseTaskTableAdapter.GetIncompleteTasks("ase1"));

            // Completing an alert twice changes it once; it is no longer incomplete.
            alert.Status = AlertStatus.Completed;
            alert.DateTimeStop = DateTime.Now;
            // The first completion changes the row; the same call again changes none and returns
            // 0.
            Assert.Equal(1, db.AlertsTableAdapter.UpdateStatusAndTimeStopQuery(alert));
            Assert.Equal(0, db.AlertsTableAdapter.UpdateStatusAndTimeStopQuery(alert));
            // Unlike GetIncompleteTasks, an empty result here is an empty list.
            Assert.Empty(db.AlertsTableAdapter.GetIncompleteAlerts());

            // GetAlertOutput picks the text by output type: Sms gives OutputSms, Iphone gives
            // OutputSmartphone and Email gives OutputEmail.
            Assert.Equal("sms text", db.AlertsTableAdapter.GetAlertOutput("M-1", OutputType.Sms));
            Assert.Equal("push text", db.AlertsTableAdapter.GetAlertOutput("M-1", OutputType.Iphone));
            Assert.Equal("mail text", db.AlertsTableAdapter.GetAlertOutput("M-1", OutputType.Email));
        }

        [Fact]
        public void ContactsByGroupSiteAndDomain()
        {
            string connectionString;
            DatabaseManager db = AseDalTests.CreateDatabase(out connectionString);
            // The domain's message-server id 40 is what GetGroupsByMsDomainIds looks for below;
            // domainId is its row id.
            int domainId = db.DomainsTableAdapter.InsertAndReturnId(new Domain(-1, "North", 40, null, null, null, null)).Value;
            // Aliases 11 and 12 are the group aliases that the e-mail and SMS lookups use later.
            int firemen = db.GroupsTableAdapter.InsertAndReturnId("Firemen", "Brigade", 11, domainId, ProgramType.AS).Value;
            int police = db.GroupsTableAdapter.InsertAndReturnId("Police", null, 12, domainId, ProgramType.MS).Value;
            // A site with message-server site id 500 in the domain, linked to the firemen group
            // through SitesGroups on the next line.
            int siteId = db.SitesTableAdapter.InsertAndReturnId(new Site(-1, 500, "Harbour", firemen, -1, -1, domainId, true, true, true, false)).Value;
            db.SitesGroupsTableAdapter.Insert(siteId, firemen);

            // Groups and sites found by site, domain and message-server ids.
            Assert.Equal(new[] { siteId }, db.SitesTableAdapter.GetSitesByDomainId(new List<int> { domainId }).Select(s => s.Id));
            Site site = Assert.Single(db.SitesTableAdapter.GetSitesByMSsiteId(new List<int> { 500 }));
            // GroupIdList holds the group linked through SitesGroups.
            Assert.Equal(new List<int> { firemen }, site.GroupIdList);
            // Firemen is of type AS, so it passes the AS/All filter.
            Assert.Equal(new[] { firemen }, db.GroupsTableAdapter.GetGroupsByMsSiteIds(new List<int> { 500 }, new List<ProgramType> { ProgramType.AS, ProgramType.All }).Select(g => g.Id));
            // With ProgramType.All, both the AS and the MS group of domain 40 come back.
            Assert.Equal(new[] { firemen, police }, db.GroupsTableAdapter.GetGroupsByMsDomainIds(new List<int> { 40 }, ProgramType.All).Select(g => g.Id).OrderBy(id => id));
            // Firemen, already linked to the site, is left out, and police comes back.
            Assert.Equal(new[] { police }, db.GroupsTableAdapter.GetAvailableGroups(new List<int> { siteId }, ProgramType.All).Select(g => g.Id));

            // E-mail addresses: added, found, changed, deleted by group alias.
            int mailId = db.EmailsTableAdapter.InsertAndReturnId(new Email(-1, 46.9, 7.4, null, "Chief", "CH", "de", firemen, 5, "chief@example.org")).Value;
            // The same address in the police group, as a second row.
            db.EmailsTableAdapter.InsertAndReturnId(new Email(-1, null, null, null, null, "CH", "fr", police, null, "chief@example.org"));
            // Alias 11 narrows the two rows with this address to the firemen one.
            Email mail = Assert.Single(db.EmailsTableAdapter.GetEmailListByGroupAliasAndEmailAddress(new List<int> { 11 }, "chief@example.org"));
            Assert.Equal(new object[] { mailId, 46.9, "Chief", 5 }, new object[] { mail.Id, mail.Latitude, mail.Description, mail.UserId });
            mail.Description = "Deputy";
            Assert.Equal(1, db.EmailsTableAdapter.UpdateQuery(mail));
            Assert.Equal("Deputy", db.EmailsTableAdapter.GetEmailsById(new List<int> { mailId })[0].Description);
            // Deleting by alias 11 removes the firemen row only; the police row is still found
            // next.
            Assert.Equal(1, db.EmailsTableAdapter.DeleteByGroupAliasAndEmailAddress(new List<int> { 11 }, "chief@example.org"));
            Assert.Equal(police, Assert.Single(db.EmailsTableAdapter.GetEmailListByGroupIdAndEmailAddress(new List<int> { firemen, police }, "chief@example.org")).GroupId);

            // SMS numbers: same round through the SMS adapter.
            int smsId = db.SmsTableAdapter.InsertAndReturnId(new SmsContact(-1, null, null, null, "Pager", "CH", "de", firemen, 3, "+41790000001")).Value;
            SmsContact sms = Assert.Single(db.SmsTableAdapter.GetSmsListByGroupIdList(new List<int> { firemen }));
            Assert.Equal(new object[] { smsId, "+41790000001", "Pager" }, new object[] { sms.Id, sms.PhoneNumber, sms.Description });
            sms.Description = "Phone";
            Assert.Equal(1, db.SmsTableAdapter.UpdateQuery(sms));
            // Found again by group alias 11 and number, with the changed description.
            Assert.Equal("Phone", Assert.Single(db.SmsTableAdapter.GetSmsListByGroupAliasAndPhoneNumber(new List<int> { 11 }, "+41790000001")).Description);
            // InsertOrUpdate of a stored group and number updates that row and returns its id, also when nothing changes.
            sms.Description = "Mobile";
            // The same id twice shows that neither call inserted a new row.
            Assert.Equal(new int?[] { smsId, smsId }, new[] { db.SmsTableAdapter.InsertOrUpdate(sms), db.SmsTableAdapter.InsertOrUpdate(sms) });
            Assert.Equal("Mobile", Assert.Single(db.SmsTableAdapter.GetSmsListById(new List<int> { smsId })).Description);
            // Deleting by alias 11 and number removes the one row, so the id finds nothing after.
            Assert.Equal(1, db.SmsTableAdapter.DeleteByGroupAliasAndPhoneNumber(new List<int> { 11 }, "+41790000001"));
            Assert.Empty(db.SmsTableAdapter.GetSmsListById(new List<int> { smsId }));

            Group group = db.GroupsTableAdapter.GetGroups(new List<int> { police })[0];
            // Police has the one address inserted for it and no phone number.
            Assert.Equal(new[] { 1, 0 }, new[] { group.EmailCount, group.SmsCount });

            // Groups of several sites: a group on two of them comes back once, a site without groups adds none.
            int dock = db.SitesTableAdapter.InsertAndReturnId(new Site(-1, 501, "Dock", firemen, -1, -1, domainId, true, true, true, false)).Value;
            db.SitesGroupsTableAdapter.Insert(siteId, police);
            db.SitesGroupsTableAdapter.Insert(dock, firemen);
            db.SitesGroupsTableAdapter.Insert(dock, police);
            // A third site, 502, with no group linked.
            db.SitesTableAdapter.InsertAndReturnId(new Site(-1, 502, "Pier", firemen, -1, -1, domainId, true, true, true, false));
            // The three program types cover both groups, AS and MS.
            List<Group> groups = db.GroupsTableAdapter.GetGroupsByMsSiteIds(new List<int> { 500, 501, 502 }, new List<ProgramType> { ProgramType.AS, ProgramType.MS, ProgramType.All });
            // Two groups come back, each once, and each lists both sites it is on, 500 and 501;
            // 502 adds nothing.
            Assert.Equal(new[] { 2, 2 }, groups.OrderBy(g => g.Id).Select(g => g.MsSiteIdList.Count));
        }

        [Fact]
        public void SmartphonesWithAppsGroupsLocationHistoryAndGisInformation()
        {
            string connectionString;
            DatabaseManager db = AseDalTests.CreateDatabase(out connectionString);
            int groupA = db.GroupsTableAdapter.InsertAndReturnId("A", null, null, null, ProgramType.All).Value;
            int groupB = db.GroupsTableAdapter.InsertAndReturnId("B", null, null, null, ProgramType.All).Value;
            // An app whose unique name the phone below refers to.
            int appId = db.SmartphoneAppsTableAdapter.InsertAndReturnId(new SmartphoneApp(-1, 4, "Alert App", "cert", "secret", "key", null, null, "com.example.alert")).Value;
            Assert.Equal(appId, Assert.Single(db.SmartphoneAppsTableAdapter.GetSmartphoneListByUniqueAppName("com.example.alert")).Id);

            var created = new DateTime(2024, 3, 1, 8, 0, 0);
            // Radius 500, unique identifier uid-1 and push id push-1, with all three times set to
            // created; the last argument names the app.
            var phone = new Smartphone(-1, 47.1, 8.2, 500, "Phone", "CH", "de", SmartphoneKind.Android, "uid-1", "dev", "Pixel", "app", "1.0", "push-1",
                                       created, created, created, 0, "com.example.alert");
            int phoneId = db.SmartphoneTableAdapter.InsertAndReturnId(phone).Value;
            // One phone and two groups give two link rows.
            Assert.Equal(2, db.SmartphonesGroupsTableAdapter.Insert(new List<int> { phoneId }, new List<int> { groupA, groupB }));
            Assert.Equal(new List<int> { groupA, groupB }, db.SmartphonesGroupsTableAdapter.GetGroupIdList(phoneId).OrderBy(id => id).ToList());
            Smartphone stored = Assert.Single(db.SmartphoneTableAdapter.GetSmartphoneListByGroupIdList(new List<int> { groupB }));
            // The radius comes back as the double 500.0.
            Assert.Equal(new object[] { phoneId, SmartphoneKind.Android, "push-1", 500.0, created }, new object[] { stored.Id, stored.Kind, stored.PushId, stored.Radius, stored.CreationDateTime });

            // A new position: the old one goes into the location history.
            Assert.Equal(1, db.SmartphoneLocationHistoryDataTableAdapter.Insert(new List<SmartphoneLocationHistory> { new SmartphoneLocationHistory(phoneId, 47.1, 8.2, created, 0) }));
            // Moves the phone found by its unique identifier to a new position an hour later.
            Assert.Equal(1, db.SmartphoneTableAdapter.UpdateSmartphoneGisInformation("uid-1", 46.5, 6.6, created.AddHours(1)));
            stored = Assert.Single(db.SmartphoneTableAdapter.GetSmartphoneListByUniqueIdentifier("uid-1"));
            Assert.Equal(new object[] { 46.5, 6.6, created.AddHours(1) }, new object[] { stored.Latitude, stored.Longitude, stored.LocationDateTime });
            // The history keeps the position from before the update.
            SmartphoneLocationHistory history = Assert.Single(db.SmartphoneLocationHistoryDataTableAdapter.GetSmartphoneListById(new List<int> { phoneId }));
            Assert.Equal(new object[] { 47.1, 8.2, created }, new object[] { history.Latitude, history.Longitude, history.LocationDateTime });

            // Removes the link to A only; the phone stays in B.
            Assert.Equal(1, db.SmartphonesGroupsTableAdapter.RemoveSmartphoneFromGroups(phoneId, new List<int> { groupA }));
            Assert.Empty(db.SmartphoneTableAdapter.GetSmartphoneListByGroupIdList(new List<int> { groupA }));
            Assert.Equal(1, db.SmartphoneTableAdapter.DeleteByUniqueIdentifier("uid-1"));
            Assert.Empty(db.SmartphoneTableAdapter.GetSmartphoneListByUniqueIdentifier("uid-1"));

            // GIS information: named areas of contacts and the area of an alert.
            Assert.Equal(2, db.GisInformationTableAdapter.Insert(new List<GisInformationObject> {
                new GisInformationObject(-1, "Home", OutputType.Email, 9, 47.0, 8.0, 100), new GisInformationObject(-1, "Work", OutputType.Sms, 9, 46.0, 7.0, null) }));
            // Only Home is of kind Email for owner 9. Work is Sms, and its radius is null.
            GisInformationObject home = Assert.Single(db.GisInformationTableAdapter.GetGisInformationObjectListByKind(OutputType.Email, new List<int> { 9 }));
            Assert.Equal(new object[] { "Home", 47.0, 100.0 }, new object[] { home.Name, home.Latitude, home.Radius });
            // Stores the area XML under alert id 12 and returns the new row's id.
            int areaId = db.Alerts_GisInformationTableAdapter.InsertAndReturnIdQuery(12, "<Area/>");
            // GetInfoByAlertId_ finds the row by that alert id.
            var area = Assert.Single(db.Alerts_GisInformationTableAdapter.GetInfoByAlertId_(12));
            Assert.Equal(new object[] { areaId, "<Area/>" }, new object[] { area.Id, area.GisInformation });
        }

        [Fact]
        public void ConfirmationsMoveIntoEmailsAndSmsOnlyForTheRightGuidOrKeyword()
        {
            string connectionString;
            DatabaseManager db = AseDalTests.CreateDatabase(out connectionString);
            int groupId = db.GroupsTableAdapter.InsertAndReturnId("Newsletter", null, null, null, ProgramType.All).Value;
            Guid guid = Guid.NewGuid();
            // A pending address, held under this guid until confirmed.
            db.EmailConfirmationsTableAdapter.InsertAndReturnId(new Email(-1, 47.0, 8.0, null, "Reader", "CH", "it", groupId, 21, "reader@example.org"), guid, DateTime.Now);
            // A pending number, held under the keyword JOIN.
            db.SmsConfirmationsTableAdapter.InsertAndReturnId(new SmsContact(-1, null, null, null, "Mobile", "CH", "fr", groupId, null, "+41791112233"), "JOIN", DateTime.Now);

            // Unknown guid and wrong keyword confirm nothing and leave the pending rows.
            Assert.Null(db.EmailsTableAdapter.ConfirmEmailAddress(Guid.NewGuid()));
            // The right number with the wrong keyword gives null, like the unknown guid above.
            Assert.Null(db.SmsTableAdapter.ConfirmSms("+41791112233", "STOP"));
            Assert.Empty(db.EmailsTableAdapter.GetEmailListByGroupIdList(new List<int> { groupId }));
            // Nothing was moved into the contact tables.
            Assert.Empty(db.SmsTableAdapter.GetSmsListByGroupIdList(new List<int> { groupId }));

            // The right guid moves the pending address into Emails and returns its new id.
            int? emailId = db.EmailsTableAdapter.ConfirmEmailAddress(guid);
            Email email = Assert.Single(db.EmailsTableAdapter.GetEmailListByGroupIdList(new List<int> { groupId }));
            // The fields come across: address, description, user id 21 and language.
            Assert.Equal(new object[] { emailId, "reader@example.org", "Reader", 21, "it" }, new object[] { email.Id, email.EmailAddress, email.Description, email.UserId, email.LanguageCode });
            // The same guid confirms only once.
            Assert.Null(db.EmailsTableAdapter.ConfirmEmailAddress(guid));

            // Number and keyword both match, so the number moves into Sms.
            int? smsId = db.SmsTableAdapter.ConfirmSms("+41791112233", "JOIN");
            SmsContact sms = Assert.Single(db.SmsTableAdapter.GetSmsListByGroupIdList(new List<int> { groupId }));
            Assert.Equal(new object[] { smsId, "+41791112233", "Mobile", "fr" }, new object[] { sms.Id, sms.PhoneNumber, sms.Description, sms.LanguageCode });
            // A second confirmation gives null and adds no row.
            Assert.Null(db.SmsTableAdapter.ConfirmSms("+41791112233", "JOIN"));
            Assert.Single(db.SmsTableAdapter.GetSmsListByGroupIdList(new List<int> { groupId }));
        }

        [Fact]
        public void ConfigurationAndTopology()
        {
            string connectionString;
            DatabaseManager db = AseDalTests.CreateDatabase(out connectionString);

            // ASE configuration: the smartphone section read into its settings.
            db.AseConfigurationTableAdapter.InsertQuery("MaxNumOfFails", "4", "SmartphoneConfigSettings");
            db.AseConfigurationTableAdapter.InsertQuery("DefaultSoundEnabled", "true", "SmartphoneConfigSettings");
            db.AseConfigurationTableAdapter.InsertQuery("ExpirationTime", "1", "SmartphoneConfigSettings");
            // Updates the existing key in the section, changing one row.
            Assert.Equal(1, db.AseConfigurationTableAdapter.UpdateQuery("ExpirationTime", "90", "SmartphoneConfigSettings"));
            SmartphoneConfigSettings settings = db.AseConfigurationTableAdapter.GetSmartphoneConfigSettings();
            // The texts are read into typed settings: "4" gives 4, "true" gives true and "90"
            // gives 90.
            Assert.Equal(new object[] { 4, true, 90 }, new object[] { settings.MaxNumberOfFails, settings.DefaultSoundEnabled, settings.ExpirationTime });

            // Servers and their links: message servers, backups, templates.
            int ase1 = db.AseServersTableAdapter.InsertAndReturnId("ase1", "127.0.0.1", 4001).Value;
            int ase2 = db.AseServersTableAdapter.InsertAndReturnId("ase2", "127.0.0.1", 4002).Value;
            int ms1 = db.MsServersTableAdapter.InsertAndReturnId("ms1", "http://127.0.0.1/ms1").Value;
            int ms2 = db.MsServersTableAdapter.InsertAndReturnId("ms2", "http://127.0.0.1/ms2").Value;
            // Links ase1 to ms1.
            db.AseServersMsServersTableAdapter.Insert(ase1, ms1, 1);
            // Each entry's Key holds the message server.
            Assert.Equal("ms1", Assert.Single(db.MsServersTableAdapter.GetMsServersByAseServers(ase1)).Key.Name);
            // Returns a DataTable, whose single row is ms2, the message server not linked to ase1.
            Assert.Equal(ms2, (int)Assert.Single(db.MsServersTableAdapter.GetAvailableMsServers(new List<int> { ase1 }).Rows.Cast<System.Data.DataRow>())["Id"]);
            // ase2 becomes the backup of ase1.
            db.BackupAseServersTableAdapter.Insert(ase1, ase2, 1);
            // This query takes a connection, which the using block disposes.
            using (var connection = db.CreateNewConnection())
                Assert.Equal("ase2", Assert.Single(db.AseServersTableAdapter.GetBackupServersByAseServers(ase1, connection)).Key.ServerName);
            Assert.Equal(ase2, Assert.Single(db.BackupAseServersTableAdapter.GetBackupAseServers(new List<int> { ase1 })).BackupServerNameId);
            int alertTemplate = db.TemplatesTableAdapter.InsertAndReturnId(new Template(-1, 1, @"Templates\Alert.html", TemplateType.Alert, "CH", "de", null)).Value;
            int mailTemplate = db.TemplatesTableAdapter.InsertAndReturnId(new Template(-1, 2, @"Templates\Mail.html", TemplateType.Email, "CH", "de", null)).Value;
            // Links the alert template to ase2; the e-mail template stays unlinked.
            db.AseServersTemplatesTableAdapter.Insert(ase2, alertTemplate);
            Assert.Equal(new[] { alertTemplate }, db.TemplatesTableAdapter.GetTemplatesByAseServers(new List<int> { ase2 }).Select(t => t.Id));
            // The e-mail template, not linked to ase2, is the one available.
            Assert.Equal(new[] { mailTemplate }, db.TemplatesTableAdapter.GetAvailableTemplates(new List<int> { ase2 }).Select(t => t.Id));

            // SMTP servers and their domains; SMS accounts; the domain's e-mail settings.
            int domainId = db.DomainsTableAdapter.InsertAndReturnId(new Domain(-1, "South", 41, null, null, null, null)).Value;
            // Alias 3 is what GetSmtpServersByAlias finds.
            int smtpId = db.SmtpServerTableAdapter.InsertAndReturnId("127.0.0.1", 25, false, null, null, "alert@example.org", true, 3, "Default").Value;
            // Links the domain to the default SMTP servers: one row, for the one server inserted.
            Assert.Equal(1, db.SmtpServersSitesTableAdapter.InsertWithDefaultSmtpServers(domainId));
            Assert.Equal(new[] { domainId }, db.DomainsTableAdapter.GetDomainsBySmtpServerId(new List<int> { smtpId }).Select(d => d.Id));
            Assert.Equal("alert@example.org", Assert.Single(db.SmtpServerTableAdapter.GetSmtpServersByAlias(new List<int> { 3 })).MailFrom);
            // The last argument, 41, is the message-server domain id the account is found by.
            db.SmsAccountsTableAdapter.InsertAndReturnId("Gateway", 2, "route=1", "user", "pw", 100, "ALERT", 8, 41);
            Assert.Equal("ALERT", Assert.Single(db.SmsAccountsTableAdapter.GetSmsAccountsByMsDomainId(41)).AccountFrom);
            var alert = new EmailSettings { Template = "alert.html", SubjectPrefix = "[Alert]" };
            // Only the alert settings carry values; the other two are empty.
            int settingsId = db.DomainEmailSettingsTableAdapter.InsertAndReturnId(new DomainEmailSettings(-1, "German", "CH", "de", alert, new EmailSettings(), new EmailSettings())).Value;
            // Links the settings to the domain.
            db.EmailSettingsDomainsTableAdapter.Insert(new List<int> { settingsId }, new List<int> { domainId });
            Assert.Equal(new List<int> { settingsId }, db.EmailSettingsDomainsTableAdapter.GetDomainEmailSettingsIdListByDomainId(domainId));
            DomainEmailSettings stored = Assert.Single(db.DomainEmailSettingsTableAdapter.GetDomainEmailSettingsList(new List<int> { settingsId }));
            Assert.Equal(new[] { "German", "alert.html", "[Alert]" }, new[] { stored.Name, stored.AlertEmailSettings.Template, stored.AlertEmailSettings.SubjectPrefix });

            // The SMS log.
            int logId = db.SmsLoggingTableAdapter.InsertAndReturnId(11, "http://127.0.0.1/sms?to=1", new DateTime(2024, 5, 6, 7, 8, 9, 500)).Value;
            using (var connection = new MySqlConnection(connectionString))
            {
                connection.Open();
                // Read with a plain query, so the stored row is checked without the adapter.
                var command = new MySqlCommand("SELECT GroupAlias, UrlInfo, Date_Time FROM SmsLogging WHERE Id=@id", connection);
                command.Parameters.AddWithValue("@id", logId);
                using (var reader = command.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    Assert.Equal(new object[] { 11, "http://127.0.0.1/sms?to=1", new DateTime(2024, 5, 6, 7, 8, 9) }, new object[] { reader.GetInt32(0), reader.GetString(1), reader.GetDateTime(2) });
                }
            }

            // An empty id list deletes nothing.
            Assert.Equal(new[] { 0, 0, 0 }, new[] { db.AseServersTableAdapter.Delete(new List<int>()), db.MsServersTableAdapter.Delete(new List<int>()), db.DomainsTableAdapter.DeleteQuery(new List<int>()) });
        }
    }
}
