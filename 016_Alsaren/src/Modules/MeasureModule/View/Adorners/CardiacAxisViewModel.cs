/*
 * Binds a CardiacAxisFeature to the shared measurement adorner view-model base and adds no
 * behaviour of its own.
 */
using Alsaren.Modules.MeasureModule.Primitives;

namespace Alsaren.Modules.MeasureModule.View.Adorners
{
    public class CardiacAxisViewModel : MeasureAdornerVMBase<CardiacAxisFeature>
    {
        #region Constructors

        public CardiacAxisViewModel(CardiacAxisFeature adorner)
            : base(adorner)
        {
        }

        #endregion
    }
}
