/*
 * Provides a fixed set of named layout configuration sections as static instances. The private
 * constructor means no other instances can be made, and equality and hashing both go by the
 * section name.
 */
namespace Alsaren.DataManager.Infrastructure
{
    /// <summary>
    /// List all subsections under configuration section {t:AreaLayouts}
    /// </summary>
    public sealed class LayoutSections
    {
        public static readonly LayoutSections General = new LayoutSections("Alsaren_View_AreaLayouts");

        // From here on all nested layout sections must be declared

        public static readonly LayoutSections Zoom = new LayoutSections("Alsaren_Zoom_AreaLayouts");
        public static readonly LayoutSections V3D = new LayoutSections("Alsaren_S3D_AreaLayouts");

        private readonly string _name;

        private LayoutSections(string name)
        {
            if (name == null) throw new System.ArgumentNullException("name");
            _name = name;
        }

        public override int GetHashCode()
        {
            return _name.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var other = obj as LayoutSections;
            if (other != null)
                return _name.Equals(other._name);
            // A non-LayoutSections argument is compared with the name directly, so General.Equals
            // given a string holding its name returns true; a null argument gives false.
            return _name.Equals(obj);
        }

        public override string ToString()
        {
            return _name;
        }
    }
}
