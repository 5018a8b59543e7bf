using System;
using System.Collections.Generic;
using System.Linq;
using Cylerio.ASE.DAL;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.ASE.ExternalDatabaseLibrary;
using Cylerio.CommonLibrary.Database;

namespace AseExample
{
    /// <summary>
    /// Example of the alerting engine's data layer: creates the schema in an empty MySQL/MariaDB
    /// database with DatabaseManager, adds a group and an e-mail contact through its adapters and
    /// prints them; then manages contacts through ExternalInterfaceClient as an outside program
    /// does and prints its XML answers.
    /// Usage: AseExample.exe "Server=127.0.0.1;Port=3306;Database=ase;Uid=root;Pwd=;SslMode=None;"
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("Usage: AseExample.exe \"<connection string of an empty MySQL/MariaDB database>\"");
                return 2;
            }

            var manager = new DatabaseManager(args[0], DatabaseType.MySQL) { MaxNumOfTries = 3 };
            manager.DbStatusChanged += (sender, e) => Console.WriteLine("Database status: " + e.DbStatus + (e.ErrorInfo != null ? " (" + e.ErrorInfo + ")" : ""));
            if (!manager.Initialize())
            {
                Console.Error.WriteLine(manager.ErrorInfo);
                return 1;
            }
            // A fresh install: drops what is there and creates every table with the version row.
            manager.CreateDb();
            Console.WriteLine("Schema created, version " + manager.AseConfigurationTableAdapter.GetASEConfiguration("Version").First().ConfigValue);

            int? groupId = manager.GroupsTableAdapter.InsertAndReturnId("Firemen", "Volunteer fire brigade", 1, null, ProgramType.All);
            var email = new Email(-1, 47.37, 8.54, null, "Duty officer", "CH", "de", groupId.Value, null, "officer@example.org");
            int? emailId = manager.EmailsTableAdapter.InsertAndReturnId(email);

            foreach (var group in manager.GroupsTableAdapter.GetGroups())
                Console.WriteLine("Group {0}: {1} ({2}), {3} e-mail address(es)", group.Id, group.Name, group.Description, group.EmailCount);
            foreach (var stored in manager.EmailsTableAdapter.GetEmailListByGroupIdList(new List<int> { groupId.Value }))
                Console.WriteLine("E-mail {0}: {1} in group {2}, {3} at {4}/{5}", stored.Id, stored.EmailAddress, stored.GroupId, stored.Description, stored.Latitude, stored.Longitude);

            // The external contact interface: plain values in, XML answers out.
            var client = new ExternalInterfaceClient();
            Console.WriteLine(client.Initialize("MySQL", args[0]));
            Console.WriteLine(client.CreateEmail(groupId.Value, "Night shift", "night@example.org", "47.05", "8.31", "night-1", "CH", "de"));
            Console.WriteLine(client.CreateSms(groupId.Value, "Pager", "+41790000001", null, null, "pager-1", "CH", "de"));
            Console.WriteLine(client.UpdateEmail("night-1", groupId.Value, "Night shift lead", "night@example.org", null, null, "CH", "fr"));
            Console.WriteLine(client.GetEmail("night-1"));
            Console.WriteLine(client.DeleteSms("pager-1"));
            Console.WriteLine(client.GetSms("unknown"));
            Console.WriteLine(client.DeleteEmail("unknown"));
            return emailId.HasValue ? 0 : 1;
        }
    }
}
