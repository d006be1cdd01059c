/*
 * Stic mode capability with an InPre3D flag and a cine visitor factory that takes a player and two
 * integers.
 */
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.Modes
{
    public interface IStic
    {
        #region Properties (1)

        bool InPre3D { get; }

        #endregion Properties
        ICineVisitor CreateCineVisitor(IVrdCinePlayer cinePlayer, int index, int i);
    }
}
