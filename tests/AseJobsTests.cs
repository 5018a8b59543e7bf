using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DAL;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Emails;
using Xunit;

namespace Cylerio.Tests
{
    /// <summary>
    /// 001_Cylerio jobs through the DatabaseManager's adapters, as the alert service calls them.
    /// </summary>
    public class AseJobsTests
    {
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
            int groupId = db.GroupsTableAdapter.InsertAndReturnId("Group", null, null, null, ProgramType.All).Value;
            int email1 = db.EmailsTableAdapter.InsertAndReturnId(new Email(-1, null, null, null, null, "CH", "de", groupId, null, "a@example.org")).Value;
            int email2 = db.EmailsTableAdapter.InsertAndReturnId(new Email(-1, null, null, null, null, "CH", "de", groupId, null, "b@example.org")).Value;

            var alert = new Alert { MessageId = "M-1", Status = AlertStatus.Running, Program = ProgramType.AS, DomainId = 3, DateTimeStart = new DateTime(2024, 5, 1, 10, 0, 0, 123),
                                    OutputEmail = "mail text", OutputSms = "sms text", OutputSmartphone = "push text" };
            alert.XmlSource = Serialize(alert);
            alert.Id = db.AlertsTableAdapter.InsertAndReturnIdQuery(alert).Value;
            Assert.Equal(2, db.ActiveOutputTableAdapter.InsertQuery(new[] { new ActiveOutput { AlertId = alert.Id, Kind = OutputType.Email, KindId = email1 },
                                                                            new ActiveOutput { AlertId = alert.Id, Kind = OutputType.Email, KindId = email2 } }));
            int primary = db.AseTaskTableAdapter.InsertAndReturnId(new ASETask(0, alert.Id, "ase1", "tcp://ase1", TaskType.Primary, AseTaskStatus.Initiate)).Value;
            db.AseTaskTableAdapter.InsertAndReturnId(new ASETask(0, alert.Id, "ase2", null, TaskType.Backup, AseTaskStatus.Initiate));

            // Initiate -> Running: totals, GIS and the primary task in one transaction.
            alert.CountOfEmails.Total = 2;
            alert.GisItemXml = "<Area/>";
            db.ChangeFromInitiateToRunning(alert, new ASETask(primary, alert.Id, "ase1", "tcp://ase1", TaskType.Primary, AseTaskStatus.Running));
            Assert.Equal(AseTaskStatus.Running, db.AseTaskTableAdapter.GetTask(alert.Id, "ase1", TaskType.Primary).Status);
            AlertMessageBase stored = db.AlertsTableAdapter.GetAlert(alert.Id);
            Assert.IsType<Alert>(stored);
            Assert.Equal(new object[] { "M-1", AlertStatus.Running, 2, "<Area/>", new DateTime(2024, 5, 1, 10, 0, 0) },
                         new object[] { stored.MessageId, stored.Status, stored.CountOfEmails.Total, stored.GisItemXml, stored.DateTimeStart });

            // Active outputs: one handed to server 7, the other to 8, then read back by the e-mail sender.
            Assert.Equal(2, db.ActiveOutputTableAdapter.GetNumberOfRows(alert.Id, OutputType.Email));
            Assert.Equal(1, db.ActiveOutputTableAdapter.UpdateAseId(alert.Id, OutputType.Email, 7, 1));
            Assert.Equal(1, db.ActiveOutputTableAdapter.UpdateAseId(alert.Id, OutputType.Email, 8, 5));
            Assert.Equal(new List<int> { 7, 8 }, db.ActiveOutputTableAdapter.GetAseServerIdsFromActiveOutput(alert.Id, OutputType.Email).OrderBy(id => id).ToList());
            Assert.Single(db.EmailsTableAdapter.GetEmailListByActiveOutputIdList(alert.Id, 7));
            Assert.Equal(2, db.EmailsTableAdapter.GetEmailListByActiveOutputIdList(alert.Id).Count);
            Assert.Equal(1, db.ActiveOutputTableAdapter.DeleteQuery(alert.Id, OutputType.Email, 7, null));

            // Counts of sent and failed outputs add up.
            db.AlertsTableAdapter.UpdateCountsQuery(1, 0, alert.Id, OutputType.Email);
            db.AlertsTableAdapter.UpdateCountsQuery(0, 1, alert.Id, OutputType.Email);
            stored = db.AlertsTableAdapter.GetAlertByMessageId_("M-1");
            Assert.Equal(new[] { 1, 1, 2 }, new[] { stored.CountOfEmails.Send, stored.CountOfEmails.Failed, stored.CountOfEmails.Total });

            // The summary event is inserted once, then updated.
            Assert.Equal(1, db.UpdateEvent("M-1"));
            Assert.Equal(1, db.UpdateEvent("M-1"));
            Event summary = Assert.Single(db.EventsTableAdapter.GetAllEvents());
            Assert.Equal("Global", summary.Kind);
            Assert.StartsWith("Alert Finished: Emails: 1 sent, 1 failed of 2", summary.Description);

            // Tasks that are not complete, per server.
            Assert.Single(db.AseTaskTableAdapter.GetIncompleteTasks("ase1"));
            Assert.Equal(1, db.AseTaskTableAdapter.ChangeStatusAseTask(primary, AseTaskStatus.Complete));
            Assert.Null(db.AseTaskTableAdapter.GetIncompleteTasks("ase1"));

            // Status strings: completing an alert twice changes it once; it is no longer incomplete.
            Assert.Equal("Completed", AlertMessageBase.GetStatusString(AlertStatus.Completed));
            Assert.Null(AlertMessageBase.GetStatusString(AlertStatus.Unknown));
            alert.Status = AlertStatus.Completed;
            alert.DateTimeStop = DateTime.Now;
            Assert.Equal(1, db.AlertsTableAdapter.UpdateStatusAndTimeStopQuery(alert));
            Assert.Equal(0, db.AlertsTableAdapter.UpdateStatusAndTimeStopQuery(alert));
            Assert.Empty(db.AlertsTableAdapter.GetIncompleteAlerts());

            Assert.Equal("sms text", db.AlertsTableAdapter.GetAlertOutput("M-1", OutputType.Sms));
            Assert.Equal("push text", db.AlertsTableAdapter.GetAlertOutput("M-1", OutputType.Iphone));
            Assert.Equal("mail text", db.AlertsTableAdapter.GetAlertOutput("M-1", OutputType.Email));
        }
    }
}
