using System;

namespace Cylerio.ASE.DataModel.Alerts
{
    /// <summary>
    /// Whether an ASE server handles an alert as its primary server or as a backup.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum TaskType
    {
        Primary,
        Backup
    }

    /// <summary>
    /// The state of an ASE task; "Complete" is the stored value GetIncompleteTasks leaves out.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum AseTaskStatus
    {
        Initiate,
        Running,
        Complete
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public static class TaskTypeConvertor
    {
        public static string ToString(TaskType taskType)
        {
            return taskType.ToString();
        }

        public static TaskType ToEnum(string taskType)
        {
            return (TaskType)Enum.Parse(typeof(TaskType), taskType, true);
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public static class AseTaskStatusConvertor
    {
        public static string ToString(AseTaskStatus status)
        {
            return status.ToString();
        }

        public static AseTaskStatus ToEnum(string status)
        {
            return (AseTaskStatus)Enum.Parse(typeof(AseTaskStatus), status, true);
        }
    }

    /// <summary>
    /// The task of one ASE server for one alert.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ASETask
    {
        public ASETask(int id, int alertId, string serverName, string connection, TaskType task, AseTaskStatus status)
        {
            Id = id;
            AlertId = alertId;
            ServerName = serverName;
            Connection = connection;
            Task = task;
            Status = status;
        }

        public int Id { get; set; }
        public int AlertId { get; set; }
        public string ServerName { get; set; }
        public string Connection { get; set; }
        public TaskType Task { get; set; }
        public AseTaskStatus Status { get; set; }
    }
}
