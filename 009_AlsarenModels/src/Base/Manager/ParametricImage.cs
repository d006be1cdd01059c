using System;
using System.Windows.Media;

namespace Alsaren.Models.Base.Manager
{
    /// <summary>
    /// Written from its callers (the CBI perfusion parametric imaging pages): one parametric image of a contrast run,
    /// by its title; the analysis that computes it sets Image (none until then), which raises ImageChanged.
    /// </summary>
    public class ParametricImage
    {
        private ImageSource _image;

        public ParametricImage(string title)
        {
            Title = title;
        }

        public event EventHandler ImageChanged;

        public string Title { get; private set; }

        public ImageSource Image
        {
            get { return _image; }
            set
            {
                if (ReferenceEquals(_image, value)) return;
                _image = value;
                var handler = ImageChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }
    }
}
