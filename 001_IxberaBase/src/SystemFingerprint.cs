/*
 * Builds a hardware description from WMI queries and hashes it into a stable identifier for the
 * machine. GetSystemInfo joins six blocks, each a header followed by one "- property: value" line
 * per queried property. GetUniqueId feeds that text to UniqueId.CreateFromText, so the same
 * hardware answers give the same name-based id. GetMacAddress works apart from the rest: it reads
 * the network stack directly, and UniqueId.CreateFromTime uses it for the node bytes.
 */
using System;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Management;

namespace Ixbera.Base
{
    /// <summary>
    /// Provides information about the current runtime environment.
    /// </summary>
    public static class SystemFingerprint
    {
        public static UniqueId GetUniqueId()
        {
            // Any change in the queried text, such as a swapped disk or a value WMI reports
            // differently, produces a completely different id.
            string unique = GetSystemInfo();

            return UniqueId.CreateFromText(unique);
        }

        public static string GetSystemInfo()
        {
            string processor_info = GetProcessorInfo();
            string mainboard_info = GetMainboardInfo();
            string video_controller_info = GetVideoControllerInfo();
            string network_adapter_info = GetNetworkAdapterInfo();
            string disk_drive_info = GetDiskDriveInfo();
            string firmware_info = GetFirmwareInfo();

            // Block order matters, because the same values in another order would hash to a
            // different id.
            string unique = $"{processor_info}{mainboard_info}{video_controller_info}{network_adapter_info}{disk_drive_info}{firmware_info}";

            return unique;
        }

        public static string GetProcessorInfo()
        {
            string info = string.Empty
                + "Primary CPU:\n"
                + Query("Win32_Processor", "Name"            )
                + Query("Win32_Processor", "UniqueId"        )
                + Query("Win32_Processor", "ProcessorId"     )
                + Query("Win32_Processor", "Manufacturer"    )
                + Query("Win32_Processor", "MaxClockSpeed"   );

            return info;
        }

        public static string GetMainboardInfo()
        {
            string info = string.Empty
                + "Mainboard:\n"
                + Query("Win32_BaseBoard", "Name"            )
                + Query("Win32_BaseBoard", "Model"           )
                + Query("Win32_BaseBoard", "Manufacturer"    )
                + Query("Win32_BaseBoard", "SerialNumber"    );

            return info;
        }

        public static string GetVideoControllerInfo()
        {
            string info = string.Empty
                + "Primary Video Controller:\n"
                + Query("Win32_VideoController", "Name"      )
                + Query("Win32_VideoController", "AdapterRAM")
                + Query("Win32_VideoController", "DeviceID"  );

            return info;
        }

        public static string GetNetworkAdapterInfo()
        {
            // The IPEnabled condition skips adapters whose IPEnabled property does not print as
            // True. Both lines therefore describe the first IP-enabled adapter WMI lists, chosen
            // independently of the interface GetMacAddress picks.
            string info = string.Empty
                + "Primary Network Adapter:\n"
                + Query("Win32_NetworkAdapterConfiguration", "Caption"   , "IPEnabled") // Ethernet, Wireless
                + Query("Win32_NetworkAdapterConfiguration", "MACAddress", "IPEnabled"); // Only network cards that are on have an IP address that we can identify

            return info;
        }

        public static string GetDiskDriveInfo()
        {
            string info = string.Empty
                + "Primary Disk Drive:\n"
                + Query("Win32_DiskDrive", "Model"           )
                + Query("Win32_DiskDrive", "Manufacturer"    )
                + Query("Win32_DiskDrive", "Signature"       )
                + Query("Win32_DiskDrive", "TotalHeads"      );

            return info;
        }

        public static string GetFirmwareInfo()
        {
            string info = string.Empty
                + "Firmware:\n"
                + Query("Win32_BIOS"    , "Manufacturer"  )
                + Query("Win32_BIOS"    , "SMBIOSBIOSVersion"  )
                + Query("Win32_BIOS"    , "IdentificationCode")
                + Query("Win32_BIOS"    , "SerialNumber"  )
                + Query("Win32_BIOS"    , "ReleaseDate"   )
                + Query("Win32_BIOS"    , "Version"       );

            return info;
        }

        /// <summary>
        /// Returns the address bytes of the first interface reported as Up, in enumeration order,
        /// or null when none is up. The array can have a length other than 6, for example empty for
        /// an interface without a hardware address. CreateFromTime checks the length for that
        /// reason.
        /// </summary>
        public static byte[] GetMacAddress()
        {
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus == OperationalStatus.Up)
                {
                    return nic.GetPhysicalAddress().GetAddressBytes();
                }
            }

            return null;
        }

        /// <summary>
        /// Takes the first instance of the WMI class, or, when condition is given, the first whose
        /// condition property prints as "True". Its property is formatted as one "- property:
        /// value" line. No matching instance, a null property and an empty string all become
        /// "[unknown]", so the line is always present and the fingerprint keeps its shape. WMI
        /// errors are not caught here.
        /// </summary>
        private static string Query(string path, string property, string condition = null)
        {
            string result = null;

            ManagementClass object_class = new ManagementClass(path);
            foreach (ManagementBaseObject instance in object_class.GetInstances())
            {
                if (string.IsNullOrEmpty(condition) == false)
                {
                    bool is_condition_true = instance?.GetPropertyValue(condition)?.ToString() == "True";
                    if (is_condition_true == false) continue;
                }

                result = instance?.GetPropertyValue(property)?.ToString();
                break;
            }

            result = string.IsNullOrEmpty(result) ? "[unknown]" : result;

            return $"- {property}: {result}\n";
        }
    }
}
