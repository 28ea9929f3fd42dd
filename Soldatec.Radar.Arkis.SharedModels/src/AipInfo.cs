/*
 * Plain data holders that AipInfo gathers into one record: an EventResult, a batch id, checksum
 * details for TarInfo, ContentMets and PackageMets, and a list of StorageInfo entries. Each
 * StorageInfo refers to a StorageMedium from this namespace.
 */
using Soldatec.Radar.Arkis.SharedModels;
using System.Collections.Generic;

namespace Soldatec.Radar.Arkis.SharedModels
{
    public class AipInfo
    {
        /// <summary>
        /// Result starts as a new EventResult, so on a new instance it is non-null and has Code -1.
        /// TarInfo, the Mets objects and StorageInfoList start null.
        /// </summary>
        public EventResult Result { get; set; } = new EventResult();

        public string BatchId { get; set; }

        public TarInfo TarInfo { get; set; }

        public ContentMets ContentMets { get; set; }

        public PackageMets PackageMets { get; set; }

        public List<StorageInfo> StorageInfoList { get; set; }
    }

    public class TarInfo
    {
        public int ChecksumType { get; set; }

        public string Checksum { get; set; }
    }

    public class ContentMets
    {
        public int FileSize { get; set; }

        public int ChecksumType { get; set; }

        public string Checksum { get; set; }
    }

    public class PackageMets
    {
        public int ChecksumType { get; set; }

        public string Checksum { get; set; }
    }

    public class StorageInfo
    {
        public StorageMedium Medium { get; set; }

        public int LocationType { get; set; }

        public string LocationValue { get; set; }
    }
}
