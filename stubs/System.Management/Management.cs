// Stand-in for WMI (System.Management), which Mono does not implement. It answers the queries that the
// program asks from the disk image files named in the environment variable WMI_DISKS (paths separated
// by ':'), which it reports as this machine's disks: see DiskImages.
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private readonly string query;

        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        /// <summary>
        /// Answers "SELECT * FROM Class" and
        /// "ASSOCIATORS OF {Class.DeviceID='id'} WHERE AssocClass = AssociationClass".
        /// </summary>
        public ManagementObjectCollection Get()
        {
            List<ManagementObject> objects = DiskImages.Read();
            // Only these two query forms are answered, and any other text throws
            // NotSupportedException. System.Management takes any WQL and reports an invalid query
            // with ManagementException.
            Match select = Regex.Match(query, @"^\s*SELECT \* FROM (\w+)\s*$", RegexOptions.IgnoreCase);
            Match associators = Regex.Match(query, @"^\s*ASSOCIATORS OF \{(\w+)\.DeviceID='(.*)'\} WHERE AssocClass\s*=\s*(\w+)\s*$", RegexOptions.IgnoreCase);
            if (select.Success)
            {
                return new ManagementObjectCollection(objects.FindAll(o => o.ClassName == select.Groups[1].Value));
            }
            if (!associators.Success)
            {
                throw new NotSupportedException(query);
            }
            string deviceId = associators.Groups[2].Value.Replace(@"\\", @"\");
            ManagementObject source = objects.Find(o => o.ClassName == associators.Groups[1].Value && (string)o["DeviceID"] == deviceId);
            string[] classes = DiskImages.Associations[associators.Groups[3].Value];
            return new ManagementObjectCollection(source == null ? new List<ManagementObject>()
                : source.Associators.FindAll(o => Array.IndexOf(classes, o.ClassName) >= 0));
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public int Count
        {
            get { return objects.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }

    public class ManagementBaseObject
    {
        public PropertyDataCollection Properties { get; } = new PropertyDataCollection();

        public object this[string propertyName]
        {
            get { return Properties[propertyName].Value; }
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal string ClassName;
        internal List<ManagementObject> Associators = new List<ManagementObject>();

        public ObjectGetOptions Options { get; set; } = new ObjectGetOptions();
    }

    public class ObjectGetOptions
    {
        public bool UseAmendedQualifiers { get; set; }
    }

    public class PropertyData
    {
        public string Name { get; internal set; }
        public object Value { get; set; }
    }

    public class PropertyDataCollection : IEnumerable
    {
        private readonly List<PropertyData> properties = new List<PropertyData>();

        public PropertyData this[string propertyName]
        {
            get
            {
                PropertyData data = properties.Find(p => p.Name == propertyName);
                if (data == null)
                {
                    throw new ManagementException("Not found");
                }
                return data;
            }
        }

        public void Add(string propertyName, object propertyValue)
        {
            properties.Add(new PropertyData { Name = propertyName, Value = propertyValue });
        }

        public IEnumerator GetEnumerator()
        {
            return properties.GetEnumerator();
        }
    }

    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message)
        {
        }
    }
}
