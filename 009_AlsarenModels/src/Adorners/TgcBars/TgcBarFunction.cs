using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Adorners.TgcBars
{
    /// <summary>
    /// Written from its callers: the live visual's TGC bar function (the optional feature
    /// Product-OptionalFeatures/TgcBarFunction), which decides whether the TGC bar shows on the
    /// visual: when it is to be shown there and the visual has the screen alone (a single
    /// layout). The live visual lists it and shows its TGC bar overlay as it decides.
    /// </summary>
    public class TgcBarFunction : FunctionBase
    {
        private readonly IVisual _visual;

        public TgcBarFunction(IVisual visual)
        {
            Name = "TgcBarFunction";
            _visual = visual;
        }

        /// <summary>
        /// The TGC bar is to be shown on the visual.
        /// </summary>
        public bool ShownOnVisual { get; private set; }

        /// <summary>
        /// The TGC bar shows, as last decided.
        /// </summary>
        public bool Visible { get; private set; }

        /// <summary>
        /// Decides again whether the TGC bar shows, for the layout the scan image now has.
        /// </summary>
        public void DecideTgcBarVisibility(bool shownOnVisual)
        {
            var visible = shownOnVisual && _visual.Manager.ScanImage.DisplayFormat == MultiDisplayFormatEnum.Single;
            if (ShownOnVisual != shownOnVisual || Visible != visible)
            {
                ShownOnVisual = shownOnVisual;
                Visible = visible;
                OnStateChanged();
            }
        }
    }
}
