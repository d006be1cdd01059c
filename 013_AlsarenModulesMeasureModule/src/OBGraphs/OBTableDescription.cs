/*
 * Describes one table file: its path, author, measurement name, category, species and priority,
 * with the measurement name also used as the description. OBTable.Load reads the table from
 * FilePath and keeps this object alongside it.
 */
using Alsaren.Mode.Interfaces;

namespace Alsaren.Modules.MeasureModule.OBGraphs
{
    using System;

    public class OBTableDescription
    {
        /// <summary>
        /// Only FilePath can change after construction.
        /// </summary>
        public string FilePath { get; set; }
        public string MeasureNomenclature { get; private set; }

        public OBTableCategory Category { get; private set; }
        public string Author { get; private set; }
        public string Description { get; private set; }
        public SpeciesType Species { get; private set; }

        public TablePriorityEnum Priority { get; private set; }

        public OBTableDescription(string filePath, string author, string nomenclature, OBTableCategory category,
            SpeciesType species = SpeciesType.NotSelected ,TablePriorityEnum proirty = TablePriorityEnum.Root)
        {
            this.FilePath = filePath;
            this.Author = author;
            this.MeasureNomenclature = nomenclature;
            this.Category = category;

            // Path.GetFileNameWithoutExtension returns null for a null path, so a null filePath is
            // rejected here with ArgumentException.
            var fileName = System.IO.Path.GetFileNameWithoutExtension(filePath);
            if (fileName == null)
            {
                throw new ArgumentException("Invalid file path.", "filePath");
            }

            this.Description = this.MeasureNomenclature;
            this.Species = species;
            this.Priority = proirty;
        }
    }
}
