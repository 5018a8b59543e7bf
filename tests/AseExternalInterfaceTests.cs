using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Cylerio.ASE.DAL;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.ASE.ExternalDatabaseLibrary;
using Xunit;

namespace Cylerio.Tests
{
    /// <summary>
    /// 001_Cylerio's external contact interface, called with plain values as the outside program does.
    /// </summary>
    public class AseExternalInterfaceTests
    {
        private static XElement Answer(string xml, string result = "OK")
        {
            XElement answer = XElement.Parse(xml);
            Assert.True(result == (string)answer.Element("Result"), xml);
            return answer;
        }

        private static ExternalInterfaceClient Client(out DatabaseManager db)
        {
            string connectionString;
            db = AseDalTests.CreateDatabase(out connectionString);
            var client = new ExternalInterfaceClient();
            Answer(client.Initialize("MySQL", connectionString));
            return client;
        }

        [Fact]
        public void InitializeAnswersNokForAnUnknownTypeAndCallsForAnUnreachableDatabase()
        {
            var client = new ExternalInterfaceClient();
            XElement answer = Answer(client.Initialize("Oracle", "Server=127.0.0.1"), "NOK");
            Assert.Contains("Oracle", (string)answer.Element("ErrorList").Element("Error"));

            Answer(client.Initialize("mysql", "Server=127.0.0.1;Port=1;Uid=root;SslMode=None;Connection Timeout=3;"));
            answer = Answer(client.GetEmail("x"), "NOK");
            Assert.NotNull(answer.Element("GetEmail"));
            Assert.False(string.IsNullOrEmpty((string)answer.Element("ErrorList").Element("Error")));
        }

        [Fact]
        public void EmailAndSmsContactsAreCreatedUpdatedReadAndDeleted()
        {
            DatabaseManager db;
            ExternalInterfaceClient client = Client(out db);
            int groupId = db.GroupsTableAdapter.InsertAndReturnId("G", null, null, null, ProgramType.All).Value;

            XElement created = Answer(client.CreateEmail(groupId, "Chief", "chief@example.org", "47.5", 8.25, "mail-1", "CH", "de"));
            Assert.Equal("chief@example.org", (string)created.Element("CreateEmail").Element("Emails").Element("Email").Element("EmailAddress"));
            Answer(client.CreateEmail(groupId, "Again", "other@example.org", null, null, "mail-1", "CH", "de"), "NOK");
            Answer(client.UpdateEmail("mail-1", groupId, "Deputy", "deputy@example.org", null, null, "CH", "fr"));
            XElement email = Answer(client.GetEmail("mail-1")).Element("GetEmail").Element("Emails").Element("Email");
            Assert.Equal(new[] { "deputy@example.org", "Deputy", "fr", "" }, new[] { "EmailAddress", "Description", "LanguageCode", "Latitude" }.Select(n => (string)email.Element(n)));
            Answer(client.DeleteEmail("mail-1"));
            Assert.Empty(Answer(client.GetEmail("mail-1")).Element("GetEmail").Element("Emails").Elements());
            Answer(client.DeleteEmail("mail-1"), "NOK");
            Answer(client.UpdateEmail("unknown", groupId, null, "x@example.org", null, null, null, null), "NOK");

            Answer(client.CreateSms(groupId, "Pager", "+41790000002", null, null, "sms-1", "CH", "de"));
            Answer(client.UpdateSms("sms-1", groupId, "Phone", "+41790000003", 46.1, 7.1, "CH", "it"));
            XElement sms = Answer(client.GetSms("sms-1")).Element("GetSms").Element("SmsList").Element("Sms");
            Assert.Equal(new[] { "+41790000003", "Phone", "46.1" }, new[] { "Number", "Description", "Latitude" }.Select(n => (string)sms.Element(n)));
            Answer(client.DeleteSms("sms-1"));
            Answer(client.DeleteSms("sms-1"), "NOK");
        }

        [Fact]
        public void SmartphonesWithGroupsSitesAndLocations()
        {
            DatabaseManager db;
            ExternalInterfaceClient client = Client(out db);
            int groupA = db.GroupsTableAdapter.InsertAndReturnId("A", null, null, null, ProgramType.AS).Value;
            int groupB = db.GroupsTableAdapter.InsertAndReturnId("B", null, null, null, ProgramType.MS).Value;
            int siteId = db.SitesTableAdapter.InsertAndReturnId(new Site(-1, 700, "Site", groupA, -1, -1, 1, true, true, true, false)).Value;
            db.SitesGroupsTableAdapter.Insert(siteId, groupA);
            db.SitesGroupsTableAdapter.Insert(siteId, groupB);
            db.SmartphoneAppsTableAdapter.InsertAndReturnId(new SmartphoneApp(-1, null, "App", null, null, null, null, null, "com.example.app"));
            db.AseConfigurationTableAdapter.InsertQuery("MaxNumberOfLocationHistory", "2", "SmartphoneConfigSettings");

            // Create with groups, update to the other group, read, delete; unknown ids and apps answer NOK.
            XElement phone = Answer(client.CreateSmartphone("Phone", "Iphone", "uid-1", "d", "iPhone", "a", "1", 47.0, 8.0, null, "2024-01-02T03:04:05Z",
                                                            "push", "com.example.app", new object[] { groupA }, "CH", "de")).Element("CreateSmartphone").Element("Smartphones").Element("Smartphone");
            Assert.Equal(new[] { groupA.ToString() }, phone.Element("GroupIdList").Elements().Select(e => e.Value));
            Answer(client.CreateSmartphone("Other", "Android", "uid-2", "d", "n", "a", "1", null, null, null, null, "push", "com.example.app", new object[0], "CH", "de"), "NOK");
            Answer(client.CreateSmartphone("Other", "Android", "uid-3", "d", "n", "a", "1", null, null, null, null, "push", "unknown.app", new object[] { groupA }, "CH", "de"), "NOK");
            Answer(client.UpdateSmartphone("Phone 2", "Iphone", "uid-1", "d", "iPhone", "a", "2", 46.0, 7.0, null, "2024-01-03T00:00:00Z",
                                           "push", "com.example.app", new object[] { groupB }, "CH", "de"));
            phone = Answer(client.GetSmartphone("uid-1")).Element("GetSmartphone").Element("Smartphones").Element("Smartphone");
            Assert.Equal(new[] { "Phone 2", "2", "46", groupB.ToString() }, new[] { "Description", "AppVersion", "Latitude" }.Select(n => (string)phone.Element(n)).Concat(phone.Element("GroupIdList").Elements().Select(e => e.Value)));
            Assert.Equal(2, db.SmartphoneLocationHistoryDataTableAdapter.GetSmartphoneListById(new List<int> { int.Parse((string)phone.Element("Id")) }).Count);

            // Locations of a smartphone.
            ILocationList locations = client.CreateLocationList();
            locations.AddLocation("Home", "47.1", "8.1", 250);
            locations.AddLocation("Work", 46.2, 6.1, null);
            XElement gis = Answer(client.UpdateSmartphoneGisInformation("uid-1", locations)).Element("UpdateSmartphoneGISInformation").Element("Locations");
            Assert.Equal(new[] { "Home", "Work" }, gis.Elements().Select(e => (string)e.Element("Name")).OrderBy(n => n));
            Answer(client.UpdateSmartphoneGisInformation("unknown", client.CreateLocationList()), "NOK");

            // Smartphones joined to the groups of a site: AS takes only the AS group.
            ISiteList sites = client.CreateSiteList();
            sites.AddSite(700, "AS");
            ISiteSmartphoneList bySite = client.CreateSiteSmartphoneList();
            bySite.AddSmartphone("Site phone", "Android", "uid-4", "d", "n", "a", "1", null, null, null, null, "push-4", "com.example.app", sites, "CH", "de");
            Answer(client.AddSiteSmartphoneList(bySite));
            Assert.Equal(new[] { groupA.ToString() }, Answer(client.GetSmartphone("uid-4")).Descendants("GroupId").Select(e => e.Value));

            // Smartphones by group: added, moved, and removed when left without groups.
            IGroupSmartphoneList byGroup = client.CreateGroupSmartphoneList();
            byGroup.AddSmartphone("Group phone", "Android", "uid-5", "d", "n", "a", "1", 45.0, 9.0, null, null, "push-5", "com.example.app", new object[] { groupA, groupB, 999 }, "CH", "de");
            byGroup.AddSmartphone("Moved", "Android", "uid-4", "d", "n", "a", "1", null, null, null, null, "push-4", "com.example.app", new object[0], "CH", "de");
            Answer(client.AddGroupSmartphoneList(byGroup));
            Assert.Equal(new[] { groupA.ToString(), groupB.ToString() }, Answer(client.GetSmartphone("uid-5")).Descendants("GroupId").Select(e => e.Value).OrderBy(v => v));
            Assert.Empty(Answer(client.GetSmartphone("uid-4")).Element("GetSmartphone").Element("Smartphones").Elements());

            Answer(client.DeleteSmartphone("uid-1"));
            Answer(client.DeleteSmartphone("uid-1"), "NOK");
        }
    }
}
