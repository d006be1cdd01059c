/*
 * Holds the latest PleuralLineDataInfo for reading through Data, and it is never null. The
 * constructor and Reset install a fresh empty instance, and Update substitutes one when given
 * null.
 */
using Alsaren.DataTypes;

namespace Alsaren.Models.Base.Functions
{
    public class LungPleuralLineGeometry : ILungPleuralLineGeometry
    {
        public PleuralLineDataInfo Data { get; private set; }

        public LungPleuralLineGeometry ()
        {
            Reset();
        }

        public void Update(PleuralLineDataInfo pleuralLineDataInfo)
        {
            Data = pleuralLineDataInfo == null ? new PleuralLineDataInfo() : pleuralLineDataInfo;
        }

        public void Reset()
        {
            Data = new PleuralLineDataInfo();
        }
    }
}
