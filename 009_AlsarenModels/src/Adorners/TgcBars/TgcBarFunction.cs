using Alsaren.Models.Base;

namespace Alsaren.Models.Adorners.TgcBars
{
    /// <summary>
    /// Written from its callers: the live visual's TGC bar function (the optional feature
    /// Product-OptionalFeatures/TgcBarFunction), which tells whether the TGC bar is shown on the
    /// visual. The acquisition engine adds it to the live visual; its stand-in adds none.
    /// </summary>
    public class TgcBarFunction : FunctionBase
    {
        public TgcBarFunction()
        {
            Name = "TgcBarFunction";
        }

        public bool ShownOnVisual { get; private set; }

        /// <summary>
        /// Shows the TGC bar on the visual or hides it.
        /// </summary>
        public void DecideTgcBarVisibility(bool shownOnVisual)
        {
            if (ShownOnVisual != shownOnVisual)
            {
                ShownOnVisual = shownOnVisual;
                OnStateChanged();
            }
        }
    }
}
