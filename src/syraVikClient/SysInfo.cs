/*
 * Builds machine identifiers from WMI hardware data: the text read is hashed with MD5 into 32
 * uppercase hex digits and split into dash-separated groups. GetApplicaitonID uses the first disk
 * drive serial number found and groups by 8; GetBackCompatibleAppID combines machine name, user
 * name and a processor ID and groups by 4. Errors while enumerating WMI instances are swallowed
 * and give empty or prefix-only text, which is still hashed, so machines where a query fails share
 * the same ID.
 */
using System;
using System.Management;
using System.Security.Cryptography;
using System.Linq;

namespace syraVikClient
{
    static class SysInfo
    {
        /// <summary>
        /// Возвращает уникальный ID пользователя (MD5)
        /// </summary>
        /// <returns></returns>
        public static string GetApplicaitonID()
        {
            // A 32-digit hash grouped by 8 becomes XXXXXXXX-XXXXXXXX-XXXXXXXX-XXXXXXXX, 35
            // characters.
            return SysInfo.Separate(ToMD5Hash(SysInfo.GetPrimaryStorageID()), 8);
        }

        /// <summary>
        /// Возвращает уникальный ID пользователя (MD5)
        /// </summary>
        /// <returns></returns>
        public static string GetBackCompatibleAppID()
        {
            // Grouping by 4 gives eight groups of 4 hex digits, 39 characters in all.
            return SysInfo.Separate( ToMD5Hash(Environment.MachineName + Environment.UserName + SysInfo.GetCPU_ID()), 4);
        }

        /// <summary>
        /// PrimaryStorageID
        /// </summary>
        /// <returns></returns>
        private static string GetPrimaryStorageID()
        {
            // Connect runs before the try block, so an error raised there reaches the caller
            // rather than producing an empty string.
            var scope = new ManagementScope("\\\\" + Environment.MachineName + "\\root\\cimv2");
            scope.Connect();

            try
            {
                using (var scopeClass = new ManagementClass(scope, new ManagementPath("Win32_DiskDrive"), new ObjectGetOptions()))
                {
                    foreach (ManagementObject queryObj in scopeClass.GetInstances())
                    {
                        // The first drive that reports a serial number is used and drives without
                        // one are skipped; if none has one, the method falls through to the empty
                        // string below.
                        if (queryObj.Properties["SerialNumber"].Value != null)
                        {
                            return queryObj["SerialNumber"].ToString();
                        }
                    }
                }
            }
            catch
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// UniversallyUniqueIdentifier
        /// </summary>
        /// <returns></returns>
        private static string GetUniversallyUniqueIdentifier()
        {
            // Follows the same pattern as the disk query, returning the UUID of the first product
            // instance that has one.
            var scope = new ManagementScope("\\\\" + Environment.MachineName + "\\root\\cimv2");
            scope.Connect();

            try
            {
                using (var scopeClass = new ManagementClass(scope, new ManagementPath("Win32_ComputerSystemProduct"), new ObjectGetOptions()))
                {
                    foreach (ManagementObject queryObj in scopeClass.GetInstances())
                    {
                        if (queryObj.Properties["UUID"].Value != null)
                        {
                            return queryObj.Properties["UUID"].Value.ToString();
                        }
                    }
                }
            }
            catch
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// MD5 хеш строки
        /// </summary>
        /// <returns></returns>
        private static string ToMD5Hash(string value)
        {
            var md5Hasher = MD5.Create();
            // Hashes the UTF-16 little-endian bytes from Encoding.Unicode, so hashing the same
            // text as UTF-8 would give a different ID.
            var data = md5Hasher.ComputeHash(System.Text.Encoding.Unicode.GetBytes(value));
            var stringBuilder = new System.Text.StringBuilder();

            foreach (var b in data)
            {
                // X2 writes each of the 16 hash bytes as two uppercase hex digits, 32 characters
                // in all.
                stringBuilder.Append(b.ToString("X2"));
            }

            return stringBuilder.ToString();
        }

        private static string Separate(string value, int index, char separator = '-')
        {
            if (index <= 0)
            {
                return value;
            }

            // length is the final length plus one trailing separator, e.g. 32 + 32 / 8 = 36;
            // inserts land at 8, 17, 26 and 35 because each step of index + 1 allows for the dash
            // just added.
            int length = value.Length + (value.Length / index);
            int step = index + 1;

            for (var i = 0; i < length; i++)
            {
                if (i == index && length > index)
                {
                    value = value.Insert(index, separator.ToString());
                    index += step;
                }
            }

            // When the length is an exact multiple of index the last insert lands at the end of
            // the string, and this strips that trailing separator.
            if (char.ToUpperInvariant(value.Last()) == char.ToUpperInvariant(separator))
            {
                value = value.Remove(value.Length - 1);
            }

            return value;
        }

        private static string GetCPU_ID()
        {
            var result = string.Empty;

            try
            {
                var managementClass = new ManagementClass("Win32_Processor");
                var objectCollection = managementClass.GetInstances();

                foreach (var obj in objectCollection)
                {
                    var property = ((ManagementObject)obj).Properties["processorID"];
                    // Each processor instance overwrites result, so with several processors the
                    // last one decides; when it has no processorID, the BIOS and board serials are
                    // used instead.
                    result = (property.Value != null) ? property.Value.ToString() : GetBIOS_ID() + GetMotherBoard_ID();
                }
            }
            catch
            {
            }

            return result;
        }
        private static string GetBIOS_ID()
        {
            var result = "BIOS:";

            try
            {
                var managementClass = new ManagementClass("Win32_BIOS");
                var objectCollection = managementClass.GetInstances();

                foreach (var obj in objectCollection)
                {
                    var property = ((ManagementObject)obj).Properties["SerialNumber"];
                    if (property.Value != null)
                    {
                        // Assignment replaces the "BIOS:" prefix, so the prefix stays only when no
                        // instance has a serial, and the last instance with one decides.
                        result = property.Value.ToString();
                    }
                }
            }
            catch
            {
            }

            return result;
        }
        private static string GetMotherBoard_ID()
        {
            var result = "MB:";

            try
            {
                var managementClass = new ManagementClass("Win32_BaseBoard");
                var objectCollection = managementClass.GetInstances();

                foreach (var obj in objectCollection)
                {
                    var property = ((ManagementObject)obj).Properties["SerialNumber"];
                    if (property.Value != null)
                    {
                        // Unlike the BIOS reader this appends, keeping the "MB:" prefix and
                        // joining the serials of every board instance.
                        result += property.Value.ToString();
                    }
                }
            }
            catch
            {
            }

            return result;
        }
    }
}
