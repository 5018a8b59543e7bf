namespace Cylerio.ASE.DataModel.Configuration
{
    /// <summary>
    /// The settings of the smartphone section of the ASE configuration.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SmartphoneConfigSettings
    {
        /// <summary>
        /// Plain values with no checks: zero, negative values or a MaxSleepTime below
        /// InitialSleepTime are kept as given.
        /// </summary>
        public int InitialSleepTime { get; set; }
        public int MaxSleepTime { get; set; }
        public int MaxNumOfTries { get; set; }
        public int MaxNumberOfConnections { get; set; }
        public int MaxNumberOfLocationHistory { get; set; }
        public int MaxNumberOfFails { get; set; }
        public int ExpirationTime { get; set; }
        public bool DefaultBadgeEnabled { get; set; }
        public bool DefaultSoundEnabled { get; set; }
        public int ActiveOutputQueueSizeIphone { get; set; }
    }
}
