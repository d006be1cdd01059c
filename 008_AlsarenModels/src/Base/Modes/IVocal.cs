/*
 * Vocal mode capability exposing a FourDState and the current VocalStatus.
 */
using Alsaren.DataManager.Infrastructure.Records;
using Alsaren.Models.Base.Parameters;

namespace Alsaren.Models.Base.Modes
{
    public interface IVocal
    {

        BaseState FourDState { get; }
        VocalStatus VocalStatus { get; }
    }
}
