namespace MediaServerConstants
{
    /// <summary>
    /// Names the media server shows: the event log source and the title of its windows.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class Constants
    {
        public const string ApplicationName = "Cylerio Media Server";
        public const string EventlogSource = "Cylerio Media Server";
    }
}
