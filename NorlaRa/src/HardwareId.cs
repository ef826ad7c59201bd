/*
 * Builds a machine identifier from a physical disk property read through WMI and returns it as a
 * grouped upper-case hex MD5 hash. The caller chooses either the disk signature or the serial
 * number of the drive that holds the system folder. Both values get the same fixed label before
 * hashing, so both kinds give hashes in the same form.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace NorlaRa
{
    public static class HardwareID
    {
        public static string GetHardwareID(NorlaRa.Types.HardwareIDType hwIdType)
        {
            if (hwIdType == NorlaRa.Types.HardwareIDType.DiskSignature)
            {
                return GetHash("DiskID = " + DiskSignature());
            }
            else if (hwIdType == NorlaRa.Types.HardwareIDType.DiskSerial)
            {
                return GetHash("DiskID = " + DiskSerial());
            }
            else
            {
                throw new ArgumentException("hwIdType");
            }
        }

        private static string GetHash(string s)
        {
            //GetHash returns the hash as string
            MD5 Md5 = new MD5CryptoServiceProvider();
            // Only ASCII bytes are hashed, so every non-ASCII character in the disk value becomes
            // the same replacement byte.
            byte[] b = ASCIIEncoding.ASCII.GetBytes(s);
            return GetHexString(Md5.ComputeHash(b));
        }

        private static string GetHexString(IList<byte> bt)
        {
            string s = string.Empty;
            for (int i = 0; i < bt.Count; i++)
            {
                byte b = bt[i];
                int n, n1, n2;
                n = (int)b;
                n1 = n & 15;
                n2 = (n >> 4) & 15;
                // Each byte becomes two upper-case hex digits, high nibble first, and 0x41 is 'A'.
                // For byte 0xAB: n=171, n2=10 gives 'A' and n1=11 gives 'B'.
                if (n2 > 9)
                    s += ((char)(n2 - 10 + 0x41)).ToString(CultureInfo.InvariantCulture);
                else
                    s += n2.ToString(CultureInfo.InvariantCulture);
                if (n1 > 9)
                    s += ((char)(n1 - 10 + 0x41)).ToString(CultureInfo.InvariantCulture);
                else
                    s += n1.ToString(CultureInfo.InvariantCulture);
                // A dash follows every second byte except the last. A 16-byte MD5 therefore gives
                // eight groups of four hex digits (39 characters in all), e.g. 3AF0-12BC-….
                if ((i + 1) != bt.Count && (i + 1) % 2 == 0)
                    s += "-";
            }
            return s;
        }

        [Obsolete]
        static string DiskSignature()
        {
            var mc = new ManagementClass("Win32_DiskDrive");
            var moc = mc.GetInstances();
            string Sig = "";
            // The first drive whose Signature can be read wins. Drives that throw are skipped, and
            // if none can be read, the empty string is hashed.
            foreach (ManagementObject mo in moc)
            {
                try
                {
                    Sig = mo["Signature"].ToString();
                    break;
                }
                catch { }
            }
            return Sig;
        }

        static string DiskSerial()
        {

            try
            {
                // The first two characters of the system folder path give its drive, e.g. "C:".
                // The code then goes from logical disk to partition to physical drive, and the
                // first physical drive found supplies the serial.
                string drive = Environment.GetFolderPath(Environment.SpecialFolder.System).Substring(0, 2);
                ManagementObjectSearcher partitions = new ManagementObjectSearcher("SELECT * FROM Win32_LogicalDisk where DeviceId = '" + drive + "'");
                foreach (ManagementObject disk in partitions.Get())
                {
                    foreach (ManagementObject partition in disk.GetRelated("Win32_DiskPartition"))
                    {
                        foreach (ManagementObject physicaldisk in partition.GetRelated("Win32_DiskDrive"))
                        {
                            // A null serial hashes the same as an empty one, because string
                            // concatenation treats null as empty.
                            return ((physicaldisk)["SerialNumber"] as string);
                        }
                    }
                }
            }
            catch { }
            // Reached when no drive is found or any WMI step throws, so every such machine gets
            // the same fallback hash.
            return "NoSerial";

        }
    }
}
