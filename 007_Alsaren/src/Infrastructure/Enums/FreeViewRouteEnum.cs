/*
 * Lists the free-view route shapes: line, polyline, curve and pathway, numbered from zero.
 */
namespace Alsaren.Infrastructure.Enums
{
    public enum FreeViewRouteEnum
    {
        Line = 0,
        Polyline,
        Curve,
        Pathway
    }
}
