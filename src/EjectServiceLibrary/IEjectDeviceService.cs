/*
 * Defines a WCF service contract with a single operation that takes a device instance ID.
 */
using System.ServiceModel;

namespace EjectServiceLibrary
{
    [ServiceContract]
    public interface IEjectDeviceService
    {
        [OperationContract]
        void EjectDevice(string instanceID);
    }
}
