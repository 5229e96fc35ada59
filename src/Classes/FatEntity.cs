using System;
using FileRecovery.Enums;

namespace FileRecovery.Classes
{
    /// <summary>
    /// One FAT directory entry.
    /// </summary>
    public class FatEntity
    {
        public string Name { get; set; }
        public Attributes Attribute { get; set; }
        public UInt16 DIR_FstClusLO { get; set; }
        public UInt16 DIR_FstClusHI { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime LastAccess { get; set; }
        public DateTime DateWrite { get; set; }
        public UInt32 FileSize { get; set; }
        public bool IsDeleted { get; set; }

        /// <summary>
        /// A FAT date (bits 15-9 year from 1980, 8-5 month, 4-0 day) and time (bits 15-11 hours,
        /// 10-5 minutes, 4-0 seconds / 2). A value that is no date gives DateTime.MinValue.
        /// </summary>
        public static DateTime GetDateTime(UInt16 date, UInt16 time)
        {
            try
            {
                return new DateTime(1980 + (date >> 9), (date >> 5) & 0x0F, date & 0x1F,
                    time >> 11, (time >> 5) & 0x3F, (time & 0x1F) * 2);
            }
            catch (ArgumentOutOfRangeException)
            {
                return DateTime.MinValue;
            }
        }

        public static DateTime GetDateTime(UInt16 date)
        {
            return GetDateTime(date, 0);
        }
    }
}
