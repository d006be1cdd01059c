// Stand-in for the DisplayPlugin assembly's plugin base: a display plugin known by its name.
namespace DisplayPlugin
{
    public interface IDisplayPlugin
    {
        string Name { get; set; }
    }
}
