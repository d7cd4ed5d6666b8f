/*
 * Runs as a Windows service that exposes the eject operation through WCF. OnStart builds a
 * ServiceHost for EjectDeviceService on the configured endpoint and binding, then opens it. OnStop
 * closes that host and drops it.
 */
using System.ComponentModel;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceProcess;

using EjectServiceLibrary;

namespace EjectService
{
    public class EjectService : ServiceBase
    {
        private ServiceHost _ejectDeviceServiceHost = null;

        public EjectService()
        {
            InitializeComponent();
        }

        private System.ComponentModel.IContainer components = null;

        protected override void OnStart(string[] args)
        {
            StartExportedServices();
        }

        private void StartExportedServices()
        {
            _ejectDeviceServiceHost = new ServiceHost(typeof(EjectDeviceService), EjectDeviceServiceConfig.Endpoint);
            _ejectDeviceServiceHost.AddServiceEndpoint(typeof(IEjectDeviceService), EjectDeviceServiceConfig.Binding, EjectDeviceServiceConfig.Endpoint);
            ((ServiceDebugBehavior)_ejectDeviceServiceHost.Description.Behaviors[typeof(ServiceDebugBehavior)]).IncludeExceptionDetailInFaults = true;
            // Exception details are switched on before opening, so callers get the text of any
            // exception that EjectDevice throws inside the fault.
            _ejectDeviceServiceHost.Open();
        }

        protected override void OnStop()
        {
            StopExportedServices();
        }

        private void StopExportedServices()
        {
            _ejectDeviceServiceHost?.Close();
            // Clearing the field lets a later start build a new host, and the null check covers a
            // stop without a prior start.
            _ejectDeviceServiceHost = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ServiceName = "IXDEFEN Eject Service";
        }
    }
}
