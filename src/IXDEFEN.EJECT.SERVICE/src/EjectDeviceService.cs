/*
 * Ejects a storage device identified by its instance ID. It looks the device up, then tries to
 * dismount every volume whose device number matches the device's disk, and finally requests safe
 * removal. Removal is retried on failure, and the last failure is passed back to the caller.
 */
using System;
using System.Linq;
using System.Threading;
using Devices;
using EjectServiceLibrary;
using Storage;

namespace EjectService
{
    internal class EjectDeviceService : IEjectDeviceService
    {
        public void EjectDevice(string instanceID)
        {
            var disk = new LocalComputerDeviceSource().TryFindDevice(instanceID);
            // An unknown instance ID reaches the caller as a KeyNotFoundException that carries the
            // ID.
            if (disk == null) { throw new System.Collections.Generic.KeyNotFoundException(instanceID); }

            // Failures while dismounting are swallowed so that the removal request below still
            // runs.
            try { EjectMediaOnDisk(disk); }
            catch { /* Continue with device eject, described below. */ }

            const int EJECT_RETRY_COUNT = 15;
            const double EJECT_RETRY_TIMEOUT_SECONDS = 0.5;

            var retryCount = EJECT_RETRY_COUNT;
            var success = false;
            // There are up to 15 attempts with a 0.5 s sleep between them. That makes 14 sleeps,
            // about 7 s of waiting, before the 15th failure is rethrown.
            while (!success && retryCount > 0)
            {
                try
                {
                    var realDisk = disk as IRealDevice;
                    realDisk.RequestSafeRemoval();
                    success = true;
                }
                catch
                {
                    retryCount--;
                    if (retryCount == 0)
                    {
                        throw;
                    }
                    Thread.Sleep(TimeSpan.FromSeconds(EJECT_RETRY_TIMEOUT_SECONDS));
                }
            }
        }

        private static void EjectMediaOnDisk(IDevice diskDevice)
        {
            var disk = Disk.FromDevice(diskDevice);
            var volumes = Volume.GetAll().Where(volume => (volume.DeviceNumber == disk.DeviceNumber));

            foreach (var volume in volumes)
            {
                DismountAndEjectMedia(volume);
            }
        }

        private static void DismountAndEjectMedia(Volume volume)
        {
            try
            {
                using (var volumeLock = new VolumeLock(volume, NativeIO.NativeFile.DeviceAccess.READ))
                {
                    volumeLock.Dismount();
                }
            }
            catch (UnauthorizedAccessException) { throw; }
            catch { /* VOLUME_IN_USE exceptions are acceptable as it means the volume is dismounted. */ }
        }
    }
}
