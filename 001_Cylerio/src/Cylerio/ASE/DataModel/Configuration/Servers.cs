namespace Cylerio.ASE.DataModel.Configuration
{
    /// <summary>
    /// An ASE server: name, address and port.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AseServer
    {
        public AseServer(int id, string serverName, string ipAddress, int serverPort)
        {
            Id = id;
            ServerName = serverName;
            IpAddress = ipAddress;
            ServerPort = serverPort;
        }

        public int Id { get; set; }
        public string ServerName { get; set; }
        public string IpAddress { get; set; }
        public int ServerPort { get; set; }
    }

    /// <summary>
    /// A message server an ASE server is linked to.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MsServer
    {
        public MsServer(int id, string name, string url)
        {
            Id = id;
            Name = name;
            Url = url;
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
    }

    /// <summary>
    /// The backup server of an ASE server at the given position of its backup list.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class BackupAseServer
    {
        public BackupAseServer(int serverNameId, int backupServerNameId, int serverIndex)
        {
            ServerNameId = serverNameId;
            BackupServerNameId = backupServerNameId;
            ServerIndex = serverIndex;
        }

        public int ServerNameId { get; set; }
        public int BackupServerNameId { get; set; }
        public int ServerIndex { get; set; }
    }
}
