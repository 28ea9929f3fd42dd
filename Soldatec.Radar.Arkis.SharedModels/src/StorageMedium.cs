/*
 * Identifies a storage medium by a string id, with an int type and a long used capacity.
 */
using System;

namespace Soldatec.Radar.Arkis.SharedModels
{
    public class StorageMedium
    {
        public string Id { get; set; }

        public int Type  { get; set; }

        public long UsedCapacity { get; set; }
    }
}
