/*
 * A cursor layer registered under the BodyPatternLayer id. After the base cursor handles a move,
 * it passes the same offsets to the body pattern service so the service moves its mark.
 */
using Alsaren.Infrastructure;
using Alsaren.Models.SpecificImpl.Functions;

namespace Alsaren.Modules.BodyPatternModule
{
    public class BodyPatternLayer:CursorLayer
    {
        public const string Id = "BodyPatternLayer";

        public BodyPatternLayer()
            :base(Id)
        {
        }

        protected override bool OnMove(int dx, int dy)
        {
            base.OnMove(dx, dy);

            var service = ServiceManager.Instance.GetService<IBodyPatternService>();
            service.MoveMark(dx, dy);

            return false;
        }
    }
}
