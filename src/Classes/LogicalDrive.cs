/*
 * Builds a logical drive description from a WMI ManagementObject by walking its properties once
 * and copying each recognized one, matched by exact name, into a typed read-only property. Most
 * values land on this class's own properties, but Caption, Description, Name, Size, Status,
 * StatusInfo, SystemCreationClassName and SystemName are assigned to inherited members. Values are
 * converted with System.Convert, so a null WMI value becomes the type's default instead of
 * throwing; the array property is the exception, since it is cast directly. LocalDriveType
 * reinterprets the raw DriveType number as the project's DriveType enum.
 */
using FileRecovery.Enums;
using System;
using System.Management;

namespace FileRecovery.Classes
{
    public class LogicalDrive : Drive
    {
        /// <summary>
        /// Setters are private, so within this class only the constructor sets these. A property
        /// missing from the WMI object keeps its default value: 0, false, null or
        /// DateTime.MinValue.
        /// </summary>
        public ushort Access { get; private set; }
        public ushort Availability { get; private set; }
        public ushort BlockSize { get; private set; }
        public bool Compressed { get; private set; }
        public UInt32 ConfigManagerErrorCode { get; private set; }
        public bool ConfigManagerUserConfig { get; private set; }
        public string CreationClassName { get; private set; }
        public string DeviceID { get; private set; }
        public UInt32 DriveType { get; private set; }
        public bool ErrorCleared { get; private set; }
        public string ErrorDescription { get; private set; }
        public string ErrorMethodology { get; private set; }
        /// <summary>
        /// This is a string, not the FileSystem type used by FullScan; inside this class the name
        /// refers to this property.
        /// </summary>
        public string FileSystem { get; private set; }
        public UInt64 FreeSpace { get; private set; }
        public DateTime InstallDate { get; private set; }
        public UInt32 LastErrorCode { get; private set; }
        public UInt32 MaximumComponentLength { get; private set; }
        public UInt32 MediaType { get; private set; }
        public UInt64 NumberOfBlocks { get; private set; }
        public string PNPDeviceID { get; private set; }
        public ushort[] PowerManagementCapabilities { get; private set; }
        public bool PowerManagementSupported { get; private set; }
        public string ProviderName { get; private set; }
        public string Purpose { get; private set; }
        public bool QuotasDisabled { get; private set; }
        public bool QuotasIncomplete { get; private set; }
        public bool QuotasRebuilding { get; private set; }
        public bool SupportsDiskQuotas { get; private set; }
        public bool SupportsFileBasedCompression { get; private set; }
        public bool VolumeDirty { get; private set; }
        public string VolumeName { get; private set; }
        public string VolumeSerialNumber { get; private set; }
        /// <summary>
        /// parent goes to the Drive base constructor before any property is read.
        /// </summary>
        public LogicalDrive(ManagementObject mo, Drive parent):base(parent)
        {
            // Asks WMI to include amended (localized) qualifier information for this object, set
            // before its properties are enumerated.
            mo.Options.UseAmendedQualifiers = true;
            // Each check is a separate if, not else-if, so every property is compared with every
            // name. The comparison is case-sensitive, and properties whose names match nothing are
            // ignored.
            foreach(PropertyData pd in mo.Properties)
            {
                if (pd.Name.Equals("Access"))
                {
                    // Convert.ToUInt16 gives 0 for null and throws OverflowException for a value
                    // outside 0–65535.
                    Access = Convert.ToUInt16(pd.Value);
                }
                if (pd.Name.Equals("Availability"))
                {
                    Availability = Convert.ToUInt16(pd.Value);
                }
                if (pd.Name.Equals("BlockSize"))
                {
                    BlockSize = Convert.ToUInt16(pd.Value);
                }
                if (pd.Name.Equals("Caption"))
                {
                    // Caption is inherited; Convert.ToString turns a null value into an empty
                    // string rather than null.
                    Caption = Convert.ToString(pd.Value);
                }
                if (pd.Name.Equals("Compressed"))
                {
                    // Convert.ToBoolean maps a null value to false, so an absent flag and a false
                    // flag look the same.
                    Compressed = Convert.ToBoolean(pd.Value);
                }
                if (pd.Name.Equals("ConfigManagerErrorCode"))
                {
                    ConfigManagerErrorCode = Convert.ToUInt32(pd.Value);
                }
                if (pd.Name.Equals("ConfigManagerUserConfig"))
                {
                    ConfigManagerUserConfig = Convert.ToBoolean(pd.Value);
                }
                if (pd.Name.Equals("CreationClassName"))
                {
                    CreationClassName = Convert.ToString(pd.Value);
                }
                if (pd.Name.Equals("Description"))
                {
                    Description = Convert.ToString(pd.Value);
                }
                if (pd.Name.Equals("DeviceID"))
                {
                    DeviceID = Convert.ToString(pd.Value);
                }
                if (pd.Name.Equals("DriveType"))
                {
                    DriveType = Convert.ToUInt32(pd.Value);
                }
                if (pd.Name.Equals("ErrorCleared"))
                {
                    ErrorCleared = Convert.ToBoolean(pd.Value);
                }
                if (pd.Name.Equals("ErrorDescription"))
                {
                    ErrorDescription = Convert.ToString(pd.Value);
                }
                if (pd.Name.Equals("ErrorMethodology"))
                {
                    ErrorMethodology = Convert.ToString(pd.Value);
                }
                if (pd.Name.Equals("FileSystem"))
                {
                    FileSystem = Convert.ToString(pd.Value);
                }
                if (pd.Name.Equals("FreeSpace"))
                {
                    // FreeSpace, like NumberOfBlocks and Size, is read as UInt64, so it holds
                    // values beyond the UInt32 range.
                    FreeSpace = Convert.ToUInt64(pd.Value);
                }
                if (pd.Name.Equals("InstallDate"))
                {
                    // A null value gives DateTime.MinValue. A string is parsed by
                    // Convert.ToDateTime, which throws FormatException if the text is not in a
                    // form it recognizes.
                    InstallDate = Convert.ToDateTime(pd.Value);
                }
                if (pd.Name.Equals("LastErrorCode"))
                {
                    LastErrorCode = Convert.ToUInt32(pd.Value);
                }
                if (pd.Name.Equals("MaximumComponentLength"))
                {
                    MaximumComponentLength = Convert.ToUInt32(pd.Value);
                }
                if (pd.Name.Equals("MediaType"))
                {
                    MediaType = Convert.ToUInt32(pd.Value);
                }
                if (pd.Name.Equals("Name"))
                {
                    Name = Convert.ToString(pd.Value);
                }
                if (pd.Name.Equals("NumberOfBlocks"))
                {
                    NumberOfBlocks = Convert.ToUInt64(pd.Value);
                }
                if (pd.Name.Equals("PNPDeviceID"))
                {
                    PNPDeviceID = Convert.ToString(pd.Value);
                }
                if (pd.Name.Equals("PowerManagementCapabilities"))
                {
                    // This is a direct cast rather than Convert: null stays null, and any value
                    // that is not a ushort[] throws InvalidCastException.
                    PowerManagementCapabilities = (ushort[])pd.Value;
                }
                if (pd.Name.Equals("PowerManagementSupported"))
                {
                    PowerManagementSupported = Convert.ToBoolean(pd.Value);
                }
                if (pd.Name.Equals("ProviderName"))
                {
                    ProviderName = Convert.ToString(pd.Value);
                }
                if (pd.Name.Equals("Purpose"))
                {
                    Purpose = Convert.ToString(pd.Value);
                }
                if (pd.Name.Equals("QuotasDisabled"))
                {
                    QuotasDisabled = Convert.ToBoolean(pd.Value);
                }
                if (pd.Name.Equals("QuotasIncomplete"))
                {
                    QuotasIncomplete = Convert.ToBoolean(pd.Value);
                }
                if (pd.Name.Equals("QuotasRebuilding"))
                {
                    QuotasRebuilding = Convert.ToBoolean(pd.Value);
                }
                if (pd.Name.Equals("Size"))
                {
                    // Size, Status and StatusInfo are set on inherited members.
                    Size = Convert.ToUInt64(pd.Value);
                }
                if (pd.Name.Equals("Status"))
                {
                    Status = Convert.ToString(pd.Value);
                }
                if (pd.Name.Equals("StatusInfo"))
                {
                    StatusInfo = Convert.ToUInt16(pd.Value);
                }
                if (pd.Name.Equals("SupportsDiskQuotas"))
                {
                    SupportsDiskQuotas = Convert.ToBoolean(pd.Value);
                }
                if (pd.Name.Equals("SupportsFileBasedCompression"))
                {
                    SupportsFileBasedCompression = Convert.ToBoolean(pd.Value);
                }
                // SystemCreationClassName and SystemName also go to inherited members.
                if (pd.Name.Equals("SystemCreationClassName"))
                {
                    SystemCreationClassName = Convert.ToString(pd.Value);
                }
                if (pd.Name.Equals("SystemName"))
                {
                    SystemName = Convert.ToString(pd.Value);
                }
                if (pd.Name.Equals("VolumeDirty"))
                {
                    VolumeDirty = Convert.ToBoolean(pd.Value);
                }
                if (pd.Name.Equals("VolumeName"))
                {
                    VolumeName = Convert.ToString(pd.Value);
                }
                if (pd.Name.Equals("VolumeSerialNumber"))
                {
                    VolumeSerialNumber = Convert.ToString(pd.Value);
                }
            }
        }
        /// <summary>
        /// There is no range check: a DriveType value with no matching enum member still casts,
        /// giving an unnamed enum value.
        /// </summary>
        public FileRecovery.Enums.DriveType LocalDriveType
        {
            get{
                return (FileRecovery.Enums.DriveType)this.DriveType;
            }
        }
    }
}
