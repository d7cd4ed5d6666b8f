/*
 * Shares one fixed local HTTP address and a basic HTTP binding, which the test's client channel
 * uses to reach the eject service.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace EjectServiceLibrary
{
    public static class EjectDeviceServiceConfig
    {
        public static Uri Endpoint { get; } = new Uri("http://localhost:8734/IXDEFEN/EjectDeviceService");

        public static Binding Binding { get; } = new BasicHttpBinding();
    }
}
