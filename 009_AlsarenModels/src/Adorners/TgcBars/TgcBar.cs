// Written for the build: declared nowhere in the sources. The time-gain curve shown beside a tissue image: the
// gain of each TGC slot, from the top of the depth range to its bottom (the render module's TgcBarViewModel
// spreads them over the depth).
using System.Collections.Generic;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Adorners;

namespace Alsaren.Models.Adorners.TgcBars
{
    public class TgcBar : SychroAdorner
    {
        private readonly NotificationList<double> _values = new NotificationList<double>();

        public TgcBar() : base("TgcBar")
        {
        }

        public IReadableList<double> ValuesCollection
        {
            get { return _values; }
        }

        /// <summary>
        /// The slots' gains, as the TGC sets them.
        /// </summary>
        public void SetValues(IEnumerable<double> values)
        {
            _values.Clear();
            _values.AddRange(values);
            TryUpdate();
        }
    }
}
