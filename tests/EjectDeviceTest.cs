/*
 * Starts the inherited service over a temporary device list, ejects a disk and another device
 * through a WCF client, checks that only the second disk's line remains, then expects a
 * KeyNotFoundException fault when ejecting an ID that is already gone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using EjectServiceLibrary;
using Xunit;

namespace EjectService.Tests
{
    public class EjectDeviceTest : EjectService
    {
        [Fact]
        public void EjectsDiskAndOtherDeviceThenFaultsOnUnknownOne()
        {
            var devices = Path.GetTempFileName();
            File.WriteAllLines(devices, new[] { @"USBSTOR\DISK1 1 C: D:", @"USB\HUB", @"USBSTOR\DISK2 2 E:" });
            // The device layer reads and rewrites the file that this variable names.
            Environment.SetEnvironmentVariable("IXDEFEN_DEVICES", devices);
            OnStart(null);
            try
            {
                var service = new ChannelFactory<IEjectDeviceService>(EjectDeviceServiceConfig.Binding, new EndpointAddress(EjectDeviceServiceConfig.Endpoint)).CreateChannel();
                service.EjectDevice(@"USBSTOR\DISK1");
                service.EjectDevice(@"USB\HUB");
                Assert.Equal(new[] { @"USBSTOR\DISK2 2 E:" }, File.ReadAllLines(devices));
                // DISK1's line is gone after its first ejection, so ejecting it again must fault.
                var fault = Assert.Throws<FaultException<ExceptionDetail>>(() => service.EjectDevice(@"USBSTOR\DISK1"));
                Assert.Equal(typeof(KeyNotFoundException).FullName, fault.Detail.Type);
            }
            finally
            {
                OnStop();
            }
        }
    }
}
