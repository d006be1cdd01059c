/*
 * Adapter for the PRF record parameter that steps over index positions the parameter refuses to
 * take. After writing the requested index, it checks whether the parameter kept its old index. If
 * so, and that index is neither the first nor the last of the range meta's values, it writes again
 * further along in the direction of the request. The step is read from resources with a default of
 * 2, and the retry runs inside the mode's sync breaker and is logged.
 */
namespace Alsaren.Modules.TouchPanelModule.ViewModelAdapters
{
    using Alsaren.DataManager.Infrastructure;
    using Alsaren.Infrastructure;
    using Alsaren.Models.Base.ParamMetas;
    using Alsaren.Models.Base.Parameters;

    /// <summary>
    /// 修改Roburst模式下关联到Filter的Param的Updae方法, 选择到索引为0或者Count-1的时候, 跳步.
    /// </summary>
    internal class RobutstFloatParamAdapter : FloatParameterAdapter
    {
        /// <summary>
        ///   构造函数。
        /// </summary>
        public RobutstFloatParamAdapter()
            : base(RecordParams.PRF)
        {
        }

        /// <summary>
        ///     校正需要Update的Index, 因为Index可能会等于（0或者Count-1）或者(1或Count-2), 如果在对开的情况下依然设置会造成不同步, 这主要見于PRFAdapter。
        /// </summary>
        /// <param name="parameter">
        ///    Param
        /// </param>
        /// <param name="newIndex">
        ///    newIndex
        /// </param>
        protected override void UpdateIndex(ParameterBase parameter, int newIndex)
        {
            int oldIndex = parameter.Index;
            // Direction of the request: a positive difference retries upward, anything else
            // retries downward.
            int sign = newIndex - oldIndex;

            parameter.Index = newIndex;
            var rangeMeta = parameter.Meta as IRangeMeta;
            if (rangeMeta != null)
            {
                // 如果等于，即Index被跳过(比如:4->0,被-1跳步), 也不能尝试跳转.
                // 如果发生了跳步， 起始值不可能等于1或者Count-2.
                if (parameter.Index <= 0 || parameter.Index >= rangeMeta.Values.Length - 1 ||
                    parameter.Index != oldIndex)
                {
                    return;
                }

                // Example: old index 3, requested 4, and Index stays 3; with step 2 the retry sets
                // 4 + 2 = 6. A request for 2 from 3 would retry at 2 - 2 = 0.
                int jump = ResourceManager.GetValue("TrackBallAndKeyboard", "PRFNotValidJumpOverStep", 2);

                // 如果参数等于0， 不能尝试跳转.
                if (jump > 0 && Mode != null)
                {
                    using (Mode.CreateSyncBreaker())
                    {
                        parameter.Index = (sign > 0) ? (newIndex + jump) : (newIndex - jump);
                        Logger.WriteLineError(
                            "Param<{0}>, value not changed, ignore and jump over it. index:{1}->{2}",
                            parameter.Name,
                            oldIndex,
                            parameter.Index);
                    }
                }
            }
        }
    }
}
