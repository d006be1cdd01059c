/*
 * Chain of replay-visual getters: each registration is appended to the end of the chain, and
 * GetReplayVisual delegates to the next getter, returning null when none is registered.
 */
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base
{
    public class SpecialReplayVisualGetter : ISpecialReplayVisualGetter
    {        
        public SpecialReplayVisualGetter()
        {
            SubGetter = null;
        }

        public virtual ISpecialReplayVisual GetReplayVisual()
        {
            if (SubGetter != null)
            {
                return SubGetter.GetReplayVisual();
            }
            return null;
        }

        public ISpecialReplayVisualGetter SubGetter { get; private set; }

        /// <summary>
        /// Later registrations recurse down the chain, so the first getter added stays the one this
        /// instance asks.
        /// </summary>
        public void RegisterGetter(ISpecialReplayVisualGetter getter)
        {
            if ( SubGetter == null)
            {
                SubGetter = getter;
            }
            else
            {
                SubGetter.RegisterGetter ( getter );
            }
        }
    }
}
