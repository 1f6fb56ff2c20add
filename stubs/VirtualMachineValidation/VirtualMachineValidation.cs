// Stand-in for the virtual machine check of an outside licensing library that can't be had here.
// It really looks at the machine it runs on: the hypervisor CPU flag and the DMI vendor strings on
// Linux, the computer system's maker and model through WMI on Windows. Nothing switches it off.
using System;
using System.IO;
using System.Linq;
using System.Management;

namespace com.softwarekey.Client.Licensing
{
    public class VirtualMachineValidation
    {
        private static readonly string[] Vendors =
        {
            "vmware", "virtualbox", "innotek", "kvm", "qemu", "xen", "virtual machine", "parallels",
            "bochs", "bhyve", "amazon ec2", "google compute engine", "openstack", "hyper-v"
        };

        /// <summary>
        /// Valid after Validate.
        /// </summary>
        public bool IsVirtual { get; private set; }

        public void Validate()
        {
            IsVirtual = Environment.OSVersion.Platform == PlatformID.Unix ? CheckUnix() : CheckWindows();
        }

        private static bool CheckUnix()
        {
            if (File.Exists("/proc/cpuinfo") && File.ReadLines("/proc/cpuinfo")
                .Any(line => line.StartsWith("flags") && line.Split(' ', '\t').Contains("hypervisor")))
                return true;

            if (File.Exists("/sys/hypervisor/type") && File.ReadAllText("/sys/hypervisor/type").Trim().Length > 0)
                return true;

            return new[] { "sys_vendor", "product_name", "board_vendor", "bios_vendor" }
                .Select(name => Path.Combine("/sys/class/dmi/id", name))
                .Where(File.Exists)
                .Any(path => IsVendor(File.ReadAllText(path)));
        }

        private static bool CheckWindows()
        {
            using (var searcher = new ManagementObjectSearcher("SELECT Manufacturer, Model FROM Win32_ComputerSystem"))
            {
                foreach (ManagementObject system in searcher.Get())
                {
                    if (IsVendor(system["Manufacturer"] + " " + system["Model"]))
                        return true;
                }
            }
            return false;
        }

        private static bool IsVendor(string text)
        {
            text = text.ToLowerInvariant();
            return Vendors.Any(text.Contains);
        }
    }
}
