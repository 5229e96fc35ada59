/*
 * Describes a drive through descriptive properties, which the ReadOnly attribute marks as not
 * editable at design time, plus an optional parent drive, and finds the partitions the drive maps
 * to. GetPartitions branches on the runtime subtype. A partition drive yields itself, and a
 * logical drive yields its parent only when that parent is a partition drive. A physical drive
 * hands the work to its own GetPartitionDrives.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Management;

namespace FileRecovery.Classes
{
    public class Drive
    {
        [ReadOnly(true)]
        public string Name { get; set; }

        [ReadOnly(true)]
        public string Caption { get; set; }

        [ReadOnly(true)]
        public string Description { get; set; }

        [ReadOnly(true)]
        public ulong Size { get; set; }

        [ReadOnly(true)]
        public string SystemName { get; set; }

        [ReadOnly(true)]
        public string SystemCreationClassName { get; set; }

        [ReadOnly(true)]
        public string Status { get; set; }

        [ReadOnly(true)]
        public ushort StatusInfo { get; set; }

        [ReadOnly(true)]
        public Drive Parent { get; set; }

        public Rectangle Rectangle;

        /// <summary>
        /// The parent may be null; GetPartitions checks for that before using it.
        /// </summary>
        public Drive(Drive _parent)
        {
            Parent = _parent;
        }
        /// <summary>
        /// Display text is the name, followed by the size in brackets as formatted by
        /// Utils.SizeToStr.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} [{1}]", Name, Utils.SizeToStr((long)Size));
        }
        /// <summary>
        /// Any other subtype gets an empty list, and so does a logical drive without a partition
        /// parent.
        /// </summary>
        public List<PartitionDrive> GetPartitions()
        {
            var list = new List<PartitionDrive>();
            if (this is PartitionDrive)
            {
                list.Add(this as PartitionDrive);
            }
            else if (this is LogicalDrive)
            {
                var parent = Parent;
                if (parent != null && parent is PartitionDrive)
                {
                    list.Add(parent as PartitionDrive);
                }
            }
            else if (this is PhysicalDrive)
            {
                list.AddRange((this as PhysicalDrive).GetPartitionDrives());
            }

            return list;
        }
    }
}
