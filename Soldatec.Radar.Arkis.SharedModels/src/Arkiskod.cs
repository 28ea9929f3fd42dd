/*
 * Pairs an integer id with a name. ToString joins the two.
 */
namespace Soldatec.Radar.Arkis.SharedModels
{
    public class Arkiskod
    {
        public int Id { get; set; }

        public string Namn { get; set; }

        /// <summary>
        /// Example: Id 12 with Namn "X" gives "12 X".
        /// </summary>
        public override string ToString() => $"{Id} {Namn}";
    }
}
