namespace Cylerio.ASE.DataModel.Alerts.Location
{
    /// <summary>
    /// The GIS information of an alert's area.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ExtendedAreaInfo
    {
        public int Id { get; set; }
        public int AlertId { get; set; }
        public string GisInformation { get; set; }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public static class Coordinate
    {
        /// <summary>
        /// Keeps a coordinate only when both parts are given and in range (latitude -90..90,
        /// longitude -180..180); otherwise both become null.
        /// </summary>
        public static void ValidateCoordinate(ref double? latitude, ref double? longitude)
        {
            if (!latitude.HasValue || !longitude.HasValue
                || latitude.Value < -90 || latitude.Value > 90
                || longitude.Value < -180 || longitude.Value > 180)
            {
                latitude = null;
                longitude = null;
            }
        }
    }
}
