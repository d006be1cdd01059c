/*
 * Adorner geometry holding pleural line data, with Update taking a new data object and a Reset.
 */
using Alsaren.DataTypes;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base.Functions
{
    public interface ILungPleuralLineGeometry : IAdornerGeometry
    {
        PleuralLineDataInfo Data { get; }

        void Update(PleuralLineDataInfo pleuralLineDataInfo);

        void Reset();
    }
}
