/*
 * Calendar navigation levels, declared in order from Month to MultiDecade.
 */
namespace Alsaren.Presentation.Controls.Primitives
{
    public enum CalendarNavigateEnums
    {
        Month,
        Year,
        Decade,
        MultiYears,
        MultiDecade
    }
}
