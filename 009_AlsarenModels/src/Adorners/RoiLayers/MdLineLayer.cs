// Written for the build: declared nowhere in the sources. The live visual's M/D line function, listed under the
// name "MdLineLayer": it holds the sample line being edited, whose sample volume the pre-Doppler page sets.
using Alsaren.Models.Adorners.MDLines;
using Alsaren.Models.Base;

namespace Alsaren.Models.Adorners.RoiLayers
{
    public class MdLineLayer : FunctionBase
    {
        private MdLine _activeMdLine;

        public MdLineLayer()
        {
            Name = "MdLineLayer";
        }

        public MdLine ActiveMdLine
        {
            get { return _activeMdLine; }
            set
            {
                if (ReferenceEquals(_activeMdLine, value)) return;
                _activeMdLine = value;
                OnStateChanged();
            }
        }
    }
}
