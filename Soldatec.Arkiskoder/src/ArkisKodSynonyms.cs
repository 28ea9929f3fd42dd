/*
 * Provides a lookup, keyed by a code class's Type, from alternative text labels to that class's
 * integer code values, so a label can be turned into a code.
 */
using System;
using System.Collections.Generic;

namespace Soldatec.Arkiskoder
{
    public class ArkisKodSynonyms
    {
        /// <summary>
        /// Holds one table, for KodHuvudkategori, whose one label resolves to PersonSlaktSamlare
        /// (3).
        /// </summary>
        public static Dictionary<Type, Dictionary<string, int>> tables = new Dictionary<Type, Dictionary<string, int>>
        {
            {
                typeof(KodHuvudkategori),
                new Dictionary<string, int>
                {
                    {
                        "Person (släkt)",
                        KodHuvudkategori.PersonSlaktSamlare
                    }
                }
            }
        };
    }
}
