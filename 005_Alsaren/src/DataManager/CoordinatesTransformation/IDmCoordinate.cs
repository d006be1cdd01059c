namespace Alsaren.DataManager.CoordinatesTransformation;

/// <summary>
/// Base of the data manager's scan coordinates; a download context hands one out, and the reader
/// casts it to the kind of scan it expects.
/// </summary>
public interface IDmCoordinate
{
}
