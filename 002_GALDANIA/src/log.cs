using System;
using System.Collections.Generic;
using System.IO;

namespace GALDANIA
{
    /// <summary>
    /// Marks of the HID devices seen, one "type*hardware*primary*secondary" line each, kept in a
    /// file under local application data so a later DFU update can look up the headset's hardware.
    /// </summary>
    public static class log
    {
        private static readonly string _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GALDANIA", "devicemark.log");

        public static void writelogMark(string mark)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.AppendAllText(_path, mark + Environment.NewLine);
        }

        /// <summary>
        /// Returns the marks, oldest first; none before the first mark is written.
        /// </summary>
        public static List<string> Read()
        {
            if (!File.Exists(_path))
            {
                return new List<string>();
            }
            return new List<string>(File.ReadAllLines(_path));
        }
    }
}
