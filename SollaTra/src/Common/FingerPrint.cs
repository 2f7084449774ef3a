/*
 * Derives a short identifier for this machine. Value hashes the string from identifiers with
 * SHA-256 and caches the result for the process. identifiers starts from the machine name and
 * appends hardware values from WMI on Windows, or from /etc/machine-id elsewhere.
 */
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace SollaTra.Common
{
    /// <summary>
    /// The identifier of this machine that a registration is tied to.
    /// </summary>
    public static class FingerPrint
    {
        /// <summary>
        /// Stays null until Value first computes it.
        /// </summary>
        private static string _value;

        /// <summary>
        /// A hash of the machine's identifiers (processor and board on Windows, the machine id
        /// elsewhere), as "XXXX-XXXX-XXXX-XXXX".
        /// </summary>
        public static string Value()
        {
            if (_value == null)
            {
                byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(identifiers()));
                // Uses only the first 8 hash bytes, 2 bytes per group, so each group is 4
                // uppercase hex characters.
                _value = string.Join("-", Enumerable.Range(0, 4).Select(i => Convert.ToHexString(hash, i * 2, 2)));
            }
            return _value;
        }

        private static string identifiers()
        {
            string machine = Environment.MachineName;
            try
            {
                if (OperatingSystem.IsWindows())
                {
                    foreach (string query in new[] { "SELECT ProcessorId FROM Win32_Processor", "SELECT SerialNumber FROM Win32_BaseBoard" })
                    {
                        using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
                        {
                            foreach (ManagementBaseObject item in searcher.Get())
                            {
                                // Adds one segment per returned object, so a machine with two
                                // processors adds two.
                                machine += "|" + string.Join("|", item.Properties.Cast<PropertyData>().Select(p => Convert.ToString(p.Value)));
                            }
                        }
                    }
                }
                else if (File.Exists("/etc/machine-id"))
                {
                    // Trim drops the trailing newline so that it stays out of the hash.
                    machine += "|" + File.ReadAllText("/etc/machine-id").Trim();
                }
            }
            catch (Exception)
            {
            }
            // After an exception this holds whatever was appended before it, so the hash can
            // differ from a fully successful run.
            return machine;
        }
    }
}
