// Written for the build: the Doppler mode's default folder, which the root application builds
// (MeasureAppMetas.RootAndCommonItems.cs) and no piece holds. It is made, as the other modes' folders are, from the
// helpers the pieces keep for it and nothing else calls: a velocity, the velocity trace, the PI
// trace, RI, the peak gradient and an A/B ratio of two velocities, with heart rate, time, slope and
// pressure half-time.
using System.Text;
using Alsaren.Models.Base.Measure;

namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    internal partial class MeasureAppMetas
    {
        private partial class ItemsConfiguration
        {
            private MeasureMetaSection CreateDopplerDefualtFolder()
            {
                MeasureMetaSection folder = new MeasureMetaSection("General", MeasureSectionType.Folder);

                folder.Add(CreateItem("Velocity", MeasureTypes.Velocity));
                folder.Add(CreateVelocityTrace("Trace"));
                folder.Add(CreatePulsatilityIndexTrace("PI"));
                folder.Add(CreateTwoLocation("RI", MeasureTypes.ResistivityIndexTwoLocationByEd, MeasureTypes.Velocity, "PS", "ED"));
                folder.Add(CreateTwoLocation("Max PG", MeasureTypes.MaxPgTwoLocation, MeasureTypes.Velocity, "Vmax1", "Vmax2"));
                folder.Add(CreateTwoLocation("A/B Ratio", MeasureTypes.AbRatioTwoVelocity, MeasureTypes.Velocity, "A", "B"));
                folder.Add(CreateItem("HR", MeasureTypes.Hr));
                folder.Add(CreateItem("Time", MeasureTypes.TimeSpan));
                folder.Add(CreateItem("Slope", MeasureTypes.SlopeDoppler));
                folder.Add(CreateItem("PHT", MeasureTypes.Pht));

                StringBuilder workingItems = new StringBuilder();
                foreach (MeasureMetaSection item in folder)
                {
                    workingItems.Append(item.Name);
                    workingItems.Append(';');
                }
                folder.Attributes[MeasureParam.WorkingItemsKey] = workingItems.ToString().TrimEnd(';');
                folder.Attributes[MeasureParam.DefaultItemKey] = "Trace";

                return folder;
            }
        }
    }
}
