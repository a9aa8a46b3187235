// ЗАГЛУШКА: замена WMI Windows (System.Management) для сборки вне Windows, где WMI нет,
// а System.Management из Mono выбрасывает NotImplementedException.
// Только то, что вызывает clsStat.GetHWID: Win32_Processor.ProcessorID и Win32_BaseBoard.SerialNumber,
// взятые с этой машины (/proc/cpuinfo, /etc/machine-id): при каждом запуске на одной машине одни и те же.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private readonly string className;

        public ManagementObjectSearcher(string queryString)
        {
            // "SELECT * FROM <класс>"
            var words = queryString.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int i = Array.FindIndex(words, w => w.Equals("FROM", StringComparison.OrdinalIgnoreCase));
            className = i >= 0 && i + 1 < words.Length ? words[i + 1] : string.Empty;
        }

        public ManagementObjectCollection Get()
        {
            var objects = new List<ManagementObject>();
            if (className.Equals("Win32_Processor", StringComparison.OrdinalIgnoreCase))
                objects.Add(new ManagementObject("ProcessorID", ProcessorId()));
            else if (className.Equals("Win32_BaseBoard", StringComparison.OrdinalIgnoreCase))
                objects.Add(new ManagementObject("SerialNumber", ReadFirst("/etc/machine-id", "/var/lib/dbus/machine-id")));
            return new ManagementObjectCollection(objects);
        }

        /// <summary>Процессор по /proc/cpuinfo: производитель, семейство, модель, степпинг первого ядра</summary>
        private static string ProcessorId()
        {
            var fields = new[] { "vendor_id", "cpu family", "model", "stepping", "CPU implementer", "CPU part", "CPU variant", "CPU revision" };
            var values = new Dictionary<string, string>();
            foreach (var line in ReadFirst("/proc/cpuinfo").Split('\n'))
            {
                int c = line.IndexOf(':');
                if (c < 0) continue;
                string key = line.Substring(0, c).Trim();
                if (fields.Contains(key) && !values.ContainsKey(key))
                    values[key] = line.Substring(c + 1).Trim();
            }
            return string.Join("-", fields.Where(values.ContainsKey).Select(f => values[f]));
        }

        private static string ReadFirst(params string[] paths)
        {
            var path = paths.FirstOrDefault(File.Exists);
            return path == null ? string.Empty : File.ReadAllText(path).Trim();
        }
    }

    public class ManagementObjectCollection : IEnumerable<ManagementObject>
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> pObjects) { objects = pObjects; }

        public IEnumerator<ManagementObject> GetEnumerator() => objects.GetEnumerator();

        Collections.IEnumerator Collections.IEnumerable.GetEnumerator() => objects.GetEnumerator();
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal ManagementObject(string name, object value) { properties[name] = value; }

        public object this[string propertyName] => properties[propertyName];
    }
}
