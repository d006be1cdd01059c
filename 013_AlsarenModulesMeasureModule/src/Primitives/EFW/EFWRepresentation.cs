/*
 * Turns an already computed weight into a FloatValue with its own type name, copying the value and
 * both units and carrying a table name in AdditinalDescription.
 */
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives.EFW
{
    public class EFWRepresentation : FloatValue
    {
        public const string Id = "EFWRepresentation";
        public override string TypeName { get { return Id;} }

        /// <summary>
        /// weight must not be null, as its members are read directly.
        /// </summary>
        public EFWRepresentation(FloatValue weight, string tableName)
            : base("EFW")
        {
            this.Description = "EFW";
            this.Value = weight.Value;
            this.Unit = weight.Unit;
            this.TargetUnit = weight.TargetUnit;

            this.AdditinalDescription = tableName;
            this.WorksheetAffinity = false;
        }
    }
}
