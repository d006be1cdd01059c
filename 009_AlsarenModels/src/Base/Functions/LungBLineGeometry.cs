/*
 * Holds the latest BLineDataInfo, which is never null: the constructor and Reset install a fresh
 * empty instance, and Update substitutes one for a null argument.
 */
using Alsaren.DataTypes;

namespace Alsaren.Models.Base.Functions
{
    public class LungBLineGeometry : ILungBLineGeometry
    {
        public BLineDataInfo Data { get; private set; }

        public LungBLineGeometry ()
        {
            Reset();
        }

        public void Update(BLineDataInfo data)
        {
            Data = data == null ? new BLineDataInfo() : data;
        }

        public void Reset()
        {
            Data = new BLineDataInfo();
        }
    }
}
