using Cylerio.ASE.CommonLibrary;

namespace Cylerio.ASE.DataModel.Alerts
{
    /// <summary>
    /// One contact (e-mail, SMS, smartphone…) an alert still has to be sent to.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ActiveOutput
    {
        public int AlertId { get; set; }
        public int KindId { get; set; }
        public OutputType Kind { get; set; }
    }
}
