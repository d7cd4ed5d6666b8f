// Stand-in for the Windows device layer (PnP devices, disks, volumes): the local computer's devices are the
// lines of the text file named by IXDEFEN_DEVICES, "<instance ID> <disk number> <volume name>...".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Devices;

namespace Devices
{
    public interface IDevice { string InstanceID { get; } }

    public interface IRealDevice : IDevice { void RequestSafeRemoval(); }

    public class LocalComputerDeviceSource
    {
        private static string DevicesFile => Environment.GetEnvironmentVariable("IXDEFEN_DEVICES");

        internal static string[][] Lines() => File.ReadAllLines(DevicesFile)
            .Select(line => line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)).Where(fields => fields.Length > 0).ToArray();

        internal static void Write(IEnumerable<IEnumerable<string>> lines) =>
            File.WriteAllLines(DevicesFile, lines.Select(fields => string.Join(" ", fields)));

        internal static string[] Line(string instanceID) => Lines().FirstOrDefault(fields => fields[0] == instanceID);

        public IDevice TryFindDevice(string instanceID) => Line(instanceID) == null ? null : new Device { InstanceID = instanceID };
    }

    internal class Device : IRealDevice
    {
        public string InstanceID { get; set; }

        public void RequestSafeRemoval()
        {
            if (LocalComputerDeviceSource.Line(InstanceID)?.Length > 2) { throw new InvalidOperationException("Removal of " + InstanceID + " vetoed: a volume is in use."); }
            LocalComputerDeviceSource.Write(LocalComputerDeviceSource.Lines().Where(fields => fields[0] != InstanceID));
        }
    }
}

namespace Storage
{
    public class Disk
    {
        public int DeviceNumber { get; private set; }

        public static Disk FromDevice(IDevice device)
        {
            var fields = LocalComputerDeviceSource.Line(device.InstanceID);
            if (fields.Length < 2) { throw new ArgumentException(device.InstanceID + " is not a disk."); }
            return new Disk { DeviceNumber = int.Parse(fields[1]) };
        }
    }

    public class Volume
    {
        public int DeviceNumber { get; private set; }
        public string Name { get; private set; }

        public static IEnumerable<Volume> GetAll() => LocalComputerDeviceSource.Lines()
            .SelectMany(fields => fields.Skip(2).Select(name => new Volume { DeviceNumber = int.Parse(fields[1]), Name = name }));
    }

    public class VolumeLock : IDisposable
    {
        private readonly Volume _volume;

        public VolumeLock(Volume volume, NativeIO.NativeFile.DeviceAccess access) { _volume = volume; }

        public void Dismount() => LocalComputerDeviceSource.Write(LocalComputerDeviceSource.Lines()
            .Select(fields => fields.Where((field, index) => index < 2 || field != _volume.Name)));

        public void Dispose() { }
    }
}

namespace NativeIO
{
    public static class NativeFile
    {
        public enum DeviceAccess { READ }
    }
}
