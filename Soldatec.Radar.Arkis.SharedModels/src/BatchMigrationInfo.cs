/*
 * Links a batch id to its old storage, given as plain strings, and its new storage, given as
 * StorageInfo entries. Both lists start null.
 */
using Soldatec.Radar.Arkis.SharedModels;
using System.Collections.Generic;

namespace Soldatec.Radar.Arkis.SharedModels
{
    public class BatchMigrationInfo
    {
        public string BatchId { get; set; }

        public List<string> OldStorage { get; set; }

        public List<StorageInfo> NewStorageInfoList { get; set; }
    }
}
