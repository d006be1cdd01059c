/*
 * Three date parts, ToYear, ToMonth and ToDay, selecting a conversion target.
 */
namespace Alsaren.Presentation.Controls.Primitives
{
    public enum DisplayDateConverterParameter
    {
        ToYear,
        ToMonth,
        ToDay
    }
}
