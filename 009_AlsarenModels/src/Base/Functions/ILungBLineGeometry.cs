/*
 * Adorner geometry holding B-line data, with an Update taking new data and a Reset.
 */
using Alsaren.DataTypes;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base.Functions
{
    public interface ILungBLineGeometry : IAdornerGeometry
    {
        BLineDataInfo Data { get; }

        void Update(BLineDataInfo data);
        void Reset();
    }
}
