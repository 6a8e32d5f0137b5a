using System;
using AlsaTix.Data.Templates;

namespace AlsaTix.Data.Tables
{
    /// <summary>
    /// A category of items with its type and the sizes and qualities it allows, each kept as
    /// comma-separated keys.
    /// </summary>
    public class Categorie : Auxiliary
    {

        public string Sizes { get; set; }
        public string Qualities { get; set; }
        public short Type { get; set; }

        public Categorie()
        {
        }

        public Categorie(Deliveries.Categorie r)
            : base(r)
        {
            Sizes = r.Sizes;
            Qualities = r.Qualities;
            Type = r.Type;
        }

    }

}
