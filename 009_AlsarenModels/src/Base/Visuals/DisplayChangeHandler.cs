/*
 * Keeps a visual's DisplayMode in step with the display-mode parameter of its time-motion mode.
 * Update takes the current time-motion mode and repoints three parameter subscribers and the MAM
 * and multi-gate Doppler listeners at it, then recomputes once. Every subscriber and listener
 * funnels into OnDisplayModeParameterValueChanged, which picks the parameter to read from the
 * mode's current state.
 */
using System;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Enums;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Utilities;

namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// <see cref="Alsaren.DataManager.Infrastructure.RecordParams.DisplayMode"/> 变更监听类
    /// </summary>
    internal class DisplayChangeHandler
    {
        /// <summary>
        /// The visual whose DisplayMode is written; recomputation reads this visual's TimeMotion
        /// rather than the mode passed to Update.
        /// </summary>
        private readonly IVisual _visual;

        /// <summary>
        /// 监听 <see cref="Alsaren.DataManager.Infrastructure.RecordParams.DisplayMode"/> 变更
        /// </summary>
        private readonly ParameterSubscriber _displayModeSubscriber;

        /// <summary>
        /// 监听 <see cref="Alsaren.DataManager.Infrastructure.RecordParams.MamDisplayMode"/> 变更
        /// <para> 当 Mode = <see cref="IMultiAngleM"/> 时开始监听</para>
        /// </summary>
        private readonly ParameterSubscriber _mamDisplayModeSubscriber;

        /// <summary>
        /// 监听 <see cref="Alsaren.DataManager.Infrastructure.RecordParams.MultiDisplayMode"/> 变更
        /// <para> 当 Mode = <see cref="IMultiGateDoppler"/> 时开始监听</para>
        /// </summary>
        private readonly ParameterSubscriber _multiDopplerDisplayModeSubscriber;

        /// <summary>
        /// 实现对 MAM Mode <see cref="IMultiAngleM.Function"/> 变更的监听
        /// </summary>
        /// <remarks>
        /// 当 <see cref="IMultiAngleM.Function"/> 状变更时，mamDisplayModeParam 与 displayModeParam 二者参数必有一个会发生切换
        /// </remarks>
        private IMultiAngleM MamMode
        {
            get => _mamMode;
            set
            {
                // Same instance: return early so the handler is not attached twice to one event.
                if (_mamMode == value)
                    return;

                // Detach from the previous mode first so its state changes stop driving this
                // visual.
                if (_mamMode != null)
                    _mamMode.Function.StateChanged -= OnDisplayModeParameterValueChanged;

                _mamMode = value;
                // The function's StateChanged covers MamOn toggles, which change the chosen
                // parameter without any parameter value event.
                if (_mamMode != null)
                    _mamMode.Function.StateChanged += OnDisplayModeParameterValueChanged;
            }
        }

        /// <summary>
        /// 实现对 4D Mode <see cref="IMultiGateDoppler.IsHorizontalDisplay"/> 变更的监听
        /// <para>当 IMultiGateDoppler 状变更时，multiDopplerDisplayModeParam 与 displayModeParam 二者参数必有一个会发生切换</para>
        /// </summary>
        private IMultiGateDoppler MultiDoppler
        {
            get => _multiDoppler;
            set
            {
                // Same instance: return early so the handler is not attached twice.
                if (_multiDoppler == value)
                    return;

                if (_multiDoppler != null)
                    _multiDoppler.DisplayFormatChanged -= OnDisplayModeParameterValueChanged;

                _multiDoppler = value;
                // DisplayFormatChanged is watched because IsHorizontalDisplay decides whether
                // MultiDisplayMode is read.
                if (_multiDoppler != null)
                    _multiDoppler.DisplayFormatChanged += OnDisplayModeParameterValueChanged;
            }
        }

        private IMultiAngleM _mamMode;
        private IMultiGateDoppler _multiDoppler;
        private IMode _timeMotion;

        /// <summary>
        /// All three subscribers share one callback; they receive a mode only through Update.
        /// </summary>
        public DisplayChangeHandler(IVisual visual)
        {
            _visual = visual;
            _displayModeSubscriber = new ParameterSubscriber(RecordParams.DisplayMode, OnDisplayModeParameterValueChanged);
            _mamDisplayModeSubscriber = new ParameterSubscriber(RecordParams.MamDisplayMode, OnDisplayModeParameterValueChanged);
            _multiDopplerDisplayModeSubscriber = new ParameterSubscriber(RecordParams.MultiDisplayMode, OnDisplayModeParameterValueChanged);
        }

        /// <summary>
        /// Example: a horizontal multi-gate Doppler mode reads MultiDisplayMode even when the same
        /// mode is also MAM with MamOn. Its check runs last and overwrites the MAM choice.
        /// </summary>
        private void OnDisplayModeParameterValueChanged(object sender, EventArgs e)
        {
            // With no time-motion mode, DisplayMode resets to None instead of keeping a value from
            // an earlier mode.
            if (_visual.TimeMotion == null)
            {
                _visual.DisplayMode = DisplayModeEnum.None;
                return;
            }

            //WARN: 此处严格依赖 IMode.Parameters
            RecordParams paramTobeCollecred = RecordParams.DisplayMode;
            var mamMode = _visual.TimeMotion as IMultiAngleM;
            // MamDisplayMode is chosen only while MAM is on and the mode actually carries that
            // parameter. Otherwise DisplayMode stays selected.
            if (mamMode != null && mamMode.Function.MamOn &&
                mamMode.Parameters.ContainsKey(RecordParams.MamDisplayMode))
                paramTobeCollecred = RecordParams.MamDisplayMode;
            var multiDoppler = _visual.TimeMotion as IMultiGateDoppler;
            // Checked after the MAM test, so a horizontal multi-gate Doppler takes precedence.
            if (multiDoppler != null && multiDoppler.IsHorizontalDisplay)
                paramTobeCollecred = RecordParams.MultiDisplayMode;

            // The as cast yields null when the item found is not a StringParameter.
            var display = _visual.TimeMotion.Parameters.TryGetItem(paramTobeCollecred) as StringParameter;

            // Leaves DisplayMode at its previous value rather than resetting it.
            if (display == null)
                return;
            _visual.DisplayMode = DisplayModeEnumConverter.FromText(display.Value);
        }

        /// <summary>
        /// The final recompute reads _visual.TimeMotion, not this argument, so the result follows
        /// the visual's property if the two differ.
        /// </summary>
        public void Update(IMode timeMotion)
        {
            _timeMotion = timeMotion;
            // A mode of another kind casts to null, which unsubscribes from any previous MAM or
            // Doppler mode.
            MamMode = timeMotion as IMultiAngleM;
            MultiDoppler = timeMotion as IMultiGateDoppler;

            _displayModeSubscriber.Update(timeMotion);
            // Subscribers for the specialised parameters receive null when the mode is not of
            // their kind.
            _mamDisplayModeSubscriber.Update(timeMotion as IMultiAngleM);
            _multiDopplerDisplayModeSubscriber.Update(timeMotion as IMultiGateDoppler);

            // Syncs DisplayMode immediately instead of waiting for a change event; the handler
            // ignores the null sender and args.
            OnDisplayModeParameterValueChanged(null, null);
        }
    }
}
