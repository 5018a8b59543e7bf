using System;
using System.IO;
using System.Xml;
using RensaLin;

namespace ExternalInterfaceExample
{
    /// <summary>
    /// What an outside program does with RensaLin.ExternalInterface: connect to the media
    /// server's database, store a job from an exported job file, ask whether the server runs,
    /// and delete the job again. Every call answers with an XML reply, printed here.
    ///
    ///   mono ExternalInterfaceExample.exe "Server=127.0.0.1;Port=3306;Database=mediaserver;Uid=root;Pwd=;" [job.xml]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: ExternalInterfaceExample.exe <MySql connection string> [job file]");
                return 1;
            }
            string jobFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "job.xml");

            var mediaServer = new ExternalInterface();

            string reply = mediaServer.Initialize("MySql", args[0]);
            Console.WriteLine(reply);
            if (!reply.Contains("<Result>OK</Result>"))
                return 1;

            reply = mediaServer.UpdateJob(File.ReadAllText(jobFile));
            Console.WriteLine(reply);

            Console.WriteLine(mediaServer.IsMediaServerRunning());

            var replyDocument = new XmlDocument();
            replyDocument.LoadXml(reply);
            foreach (XmlNode jobId in replyDocument.SelectNodes("/XML/UpdateJob/JobIds/JobId"))
            {
                Console.WriteLine(mediaServer.DeleteJob(int.Parse(jobId.InnerText)));
            }
            return 0;
        }
    }
}
