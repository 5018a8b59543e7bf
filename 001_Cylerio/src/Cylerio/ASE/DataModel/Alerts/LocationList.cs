using System.Collections.Generic;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.DataObject;

namespace Cylerio.ASE.DataModel.Alerts
{
    /// <summary>
    /// The locations an outside caller hands to the external interface, one call per location.
    /// </summary>
    public interface ILocationList
    {
        void AddLocation(string name, object oLatitude, object oLongitude, object oRadius);
    }

    /// <summary>
    /// Locations as GIS information objects; the receiver sets their kind and kind id.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class LocationList : ILocationList
    {
        public LocationList()
        {
            GisInformationObjects = new List<GisInformationObject>();
        }

        public List<GisInformationObject> GisInformationObjects { get; private set; }

        public void AddLocation(string name, object oLatitude, object oLongitude, object oRadius)
        {
            GisInformationObjects.Add(new GisInformationObject(-1, Convertor.TrimPhpDotNetUtf8(name), OutputType.Smartphone, -1,
                Convertor.GetNullableDouble(oLatitude), Convertor.GetNullableDouble(oLongitude), Convertor.GetNullableDouble(oRadius)));
        }

        public void SetKind(OutputType kind)
        {
            foreach (GisInformationObject gisInformationObject in GisInformationObjects)
                gisInformationObject.Kind = kind;
        }
    }
}
