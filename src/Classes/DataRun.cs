/*
 * Holds one contiguous run of clusters: where it starts and how many clusters it spans.
 */
using System;

namespace FileRecovery.Classes
{
    public class DataRun
    {

        public UInt32 Length { get; set; }
        public UInt32 StartCluster { get; set; }

        public DataRun()
        {

        }
        

    }
}
