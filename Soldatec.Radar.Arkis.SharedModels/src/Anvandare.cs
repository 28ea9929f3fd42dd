/*
 * Holds a Guid identifier paired with a name string.
 */
using System;

namespace Soldatec.Radar.Arkis.SharedModels
{
    public class Anvandare
    {
        public Guid Id { get; set; }

        public string Name { get; set; }
    }
}
