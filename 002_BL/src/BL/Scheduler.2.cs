/*
 * Declares Scheduler as an instantiable class, hidden from COM, that implements IJobGetStatusInfo.
 */
using Jobqueue;
using Cylerio.CommonLibrary.Extensions;
using RensaLin;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security;
using RensaLin.Logger;
using System.Linq.Expressions;

namespace BL
{
    [ComVisible(false)]
    public class Scheduler : IJobGetStatusInfo
    {
    }
}
