using System.Xml;
using System.Xml.Serialization;
using Cylerio.ASE.DataModel.Alerts;

namespace Cylerio.ASE.DataModel
{
    /// <summary>
    /// An alert, stored as an "Alert" element in the XmlSource column.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    [XmlRoot("Alert")]
    public class Alert : AlertMessageBase
    {
        public static AlertMessageBase Deserialize(XmlReader reader)
        {
            return (AlertMessageBase)new XmlSerializer(typeof(Alert)).Deserialize(reader);
        }
    }

    /// <summary>
    /// A message, stored as a "Message" element in the XmlSource column.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    [XmlRoot("Message")]
    public class Message : AlertMessageBase
    {
        public static AlertMessageBase Deserialize(XmlReader reader)
        {
            return (AlertMessageBase)new XmlSerializer(typeof(Message)).Deserialize(reader);
        }
    }

    /// <summary>
    /// An e-mail message, stored as an "EmailMessage" element in the XmlSource column.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    [XmlRoot("EmailMessage")]
    public class EmailMessage : AlertMessageBase
    {
        public static AlertMessageBase Deserialize(XmlReader reader)
        {
            return (AlertMessageBase)new XmlSerializer(typeof(EmailMessage)).Deserialize(reader);
        }
    }
}
