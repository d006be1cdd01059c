/*
 * Groups adorner properties under a name; the indexer and both add methods forward to the owned
 * collection, so single adds throw on duplicate names while bulk adds skip them.
 */
namespace Alsaren.Models.Base.Persistence
{
    public class AdornerPropertyOwner
    {
        public string Name { get; private set; }
        public AdornerPropertyCollection Properties { get; private set; }

        public AdornerProperty this[string name]
        {
            get { return Properties[name]; }
        }

        public AdornerPropertyOwner(string name)
        {
            Name = name;
            Properties = new AdornerPropertyCollection();
        }

        public void AddAdornerProperty(AdornerProperty adornerProperty)
        {
             Properties.Add(adornerProperty);
        }

        public void AddAdornerProperties(AdornerPropertyCollection adornerProperties)
        {
            Properties.AddRange(adornerProperties);
        }
    }
}
