/*
 * WCF service contract with one operation that returns a status string for a job id.
 */
using System.Runtime.InteropServices;
using System.ServiceModel;
using DTO;

namespace BL {
  [ServiceContract, ComVisible(false)]
  public interface IJobGetStatusInfo {

    [OperationContract]
    string JobGetStatusInfo(int jobId);
  }
}
