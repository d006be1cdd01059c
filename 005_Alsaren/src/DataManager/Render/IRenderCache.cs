namespace Alsaren.DataManager.Render
{
    /// <summary>
    /// The render cache a download context hands to a physical coordinate; its callers test it
    /// for presence only.
    /// </summary>
    public interface IRenderCache
    {
    }
}
