using System.Threading;

namespace BL
{
    /// <summary>
    /// The state of a ConsumptionChecker: the usage record, where it is sent, and the daily timer.
    /// </summary>
    public partial class ConsumptionChecker
    {
        private CompanyInfo _companyInfo;
        private string _url;
        private Timer _stateTimer;
    }
}
