// Written for the build: the workstation's tests reach the measure module's internal configuration
// (MeasureAppMetas) and items, which under Mono they can't reach through the service's start.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Alsaren.Tests")]
