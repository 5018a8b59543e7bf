/*
 * Holds one location of a contact. The id goes to the IdObject base, and the rest sits in settable
 * properties that callers such as LocationList change after construction.
 */
using Cylerio.ASE.CommonLibrary;

namespace Cylerio.ASE.DataModel.DataObject
{
    /// <summary>
    /// A named location (with an optional radius) of a contact of the given output kind.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class GisInformationObject : IdObject
    {
        /// <summary>
        /// LocationList passes -1 as id and kindId and Smartphone as kind; its SetKind later
        /// overwrites Kind on each object.
        /// </summary>
        public GisInformationObject(int id, string name, OutputType kind, int kindId, double? latitude, double? longitude, double? radius)
            : base(id)
        {
            Name = name;
            Kind = kind;
            KindId = kindId;
            Latitude = latitude;
            Longitude = longitude;
            Radius = radius;
        }

        public string Name { get; set; }
        public OutputType Kind { get; set; }
        public int KindId { get; set; }
        /// <summary>
        /// Kept exactly as given, with no range check. Coordinate.ValidateCoordinate is what nulls
        /// a half-given or out-of-range pair.
        /// </summary>
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public double? Radius { get; set; }
    }
}
