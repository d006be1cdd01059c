/*
 * Extends the gynecological record with obstetric data and keeps gestational age, its origin and
 * the estimated due date consistent. Setting LMP or BBT clears the other when non-null and, once
 * ExamDate is set, recomputes gestational age and records which date it came from; a gestational
 * age change then recomputes the due date. Two ProcessingBreaker instances suppress parts of this
 * chain: one stops a derived gestational age from resetting its origin, the other, held through
 * LockOnClone, turns the derivations off while values are copied in. Gestational age changes are
 * also forwarded to the linked ExamInfo.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base.Utilities;

namespace Alsaren.Modules.ExamInfoModule
{
    /// <summary>
    /// Patient OB infomation, added GA related properties, FetusNumber, OBGraphs
    /// </summary>
    public class PatientOBInfo : PatientGYNInfo
    {
        private DateTime? _bbt;
        private DateTime? _estimateDueDate;
        private int? _fetusNumber;
        private int? _gestationalAge;
        private GestationalAgeOrigin _gestationalAgeOrigin;

	    // EntityFramework向下兼容方案
        private int _gestationalAgeOrigin_EF;

        /// <summary>
        /// While paused, a gestational age change keeps its current origin instead of falling back
        /// to None.
        /// </summary>
        private readonly ProcessingBreaker _gestationalAgeOriginBreaker = new ProcessingBreaker();
        /// <summary>
        /// While paused through LockOnClone, the date and age setters store values without deriving
        /// gestational age, origin or due date and without clearing the other date.
        /// </summary>
        private readonly ProcessingBreaker _cloneTransaction = new ProcessingBreaker();
        /// <summary>
        /// True only while EstimateDueDate's notification runs, so a gestational age set by a
        /// handler of that notification does not write the due date back.
        /// </summary>
        private bool isEDDOnChange;

        public int? FetusNumber
        {
            get
            {
                return _fetusNumber;
            }
            set
            {
                _fetusNumber = value;
                RaisePropertyChanged(() => FetusNumber);
            }
        }

        /// <summary>
        /// last Birth
        /// </summary>
        public DateTime? BBT
        {
            get
            {
                return _bbt;
            }
            set
            {
                _bbt = value;
                if (!_cloneTransaction.Paused)
                {
                    // Recalculation runs when a date is given or when both dates are clear, and
                    // only after ExamDate is set; e.g. clearing BBT while LMP is set leaves the
                    // LMP-based age alone.
                    if ((value != null || LMP == null) && ExamDate != default(DateTime))
                    {
                        // Can not ignore GestationalAgeOriginBreaker here.
                        using (ResetGestationalAgeOriginBreaker())
                        {
                            // The pause keeps the GestationalAge setter from resetting the origin
                            // to None, so the origin assigned just below is the one that stays.
                            GestationalAge = PatientUtilities.CalculateGAbyLMPorBBT(ExamDate, value);
                        }

                        if (GestationalAge != null)
                            this.GestationalAgeOrigin = GestationalAgeOrigin.BBT;
                        else
                            this.GestationalAgeOrigin = GestationalAgeOrigin.None;
                    }

                    if (value != null)
                    {
                        // The base setter is used so the LMP override's own recalculation does not
                        // run; a non-null BBT and LMP are never both kept.
                        base.LMP = null;
                    }
                }
                // BBT is announced on every set, even when unchanged or during a clone lock.
                RaisePropertyChanged(() => BBT);                
            }
        }        

        /// <summary>
        /// LMP
        /// </summary>
        public override DateTime? LMP
        {
            get
            {
                return base.LMP;
            }
            set
            {
                // The base setter stores the date and announces LMP only when it changed, even
                // during a clone lock.
                base.LMP = value;
                if (!_cloneTransaction.Paused)
                {
                    if ((value != null || BBT == null) && ExamDate != default(DateTime))
                    {
                        // Can not ignore GestationalAgeOriginBreaker here.
                        using (ResetGestationalAgeOriginBreaker())
                        {
                            // Same pause as in BBT, so the LMP origin assigned below is not
                            // overwritten with None.
                            GestationalAge = PatientUtilities.CalculateGAbyLMPorBBT(ExamDate, value);
                        }

                        if (GestationalAge != null)
                            this.GestationalAgeOrigin = GestationalAgeOrigin.LMP;
                        else
                            this.GestationalAgeOrigin = GestationalAgeOrigin.None;
                    }

                    if (value != null)
                    {
                        _bbt = null;
                    }
                    // These are skipped during a clone lock; BBT is announced because it may have
                    // just been cleared.
                    RaisePropertyChanged(() => LMP);
                    RaisePropertyChanged(() => BBT);
                }
            }
        }

        public DateTime? EstimateDueDate
        {
            get
            {
                return _estimateDueDate;
            }

            set
            {
                if (_estimateDueDate != value)
                {
                    _estimateDueDate = value;

                    // The flag is held only for the duration of this notification.
                    isEDDOnChange = true;
                    RaisePropertyChanged(() => EstimateDueDate);
                    isEDDOnChange = false;
                }
            }
        }

        public int? GestationalAge
        {
            get
            {
                return _gestationalAge;
            }

            set
            {
                if (_gestationalAge != value)
                {
                    _gestationalAge = value;
                    if (!_cloneTransaction.Paused)
                    {
                        // A directly entered gestational age has no date behind it, so its origin
                        // becomes None unless a date setter is deriving it.
                        if (!_gestationalAgeOriginBreaker.Paused)
                        {
                            // FM交由用户修改
                            this.GestationalAgeOrigin = GestationalAgeOrigin.None;    
                        }

                        
                        // The due date is derived from exam date and gestational age unless this
                        // change came from a due-date notification handler.
                        if (ExamDate != default(DateTime) && !isEDDOnChange)
                        {
                            EstimateDueDate = PatientUtilities.CalculateEDD(ExamDate, _gestationalAge, null);
                        }
                    }

                    // The linked exam is told of the change even during a clone lock.
                    if (this.ExamInfo != null)
                    {
                        ExamInfo.OnPropertyChanged("GestationalAge");
                    }

                    RaisePropertyChanged(() => GestationalAge);
                }
            }
        }

        public override bool HasValue
        {
            get
            {
                // Either date is enough here, unlike the base check, which requires LMP.
                return (LMP != null || BBT != null) && EstimateDueDate != null && GestationalAge != null
                    && Gravida != null && Para != null && AB != null && Ectopic != null && FetusNumber != null;
            }
        }

        public GestationalAgeOrigin GestationalAgeOrigin
        {
            get
            {
                return _gestationalAgeOrigin;
            }

            set
            {
                if (_gestationalAgeOrigin != value)
                {
                    _gestationalAgeOrigin = value;
                    // Keeps the integer mirror used for storage in step with the enum.
                    _gestationalAgeOrigin_EF = (int) _gestationalAgeOrigin;
                    RaisePropertyChanged(() => GestationalAgeOrigin);
                }
            }
        }

        /// <summary>
        /// 为了向下兼容，EF使用这个属性代替GestationalAgeOrigin
        /// Description: GestationalAgeOrigin把为了序列化保存数据库而增加的代码都集中在get/set中。
        ///              和ExamInfo保持一致的作法，增加一个专为EF服务的属性进行序列等处理
        /// </summary>
        [Obsolete("No not use this.For EF only!")]
        public int GestationalAgeOrigin_EF
        {
            get { return _gestationalAgeOrigin_EF; }
            set
            {
                if (_gestationalAgeOrigin_EF != value)
                {
                    _gestationalAgeOrigin_EF = value;
                    // Routing through GestationalAgeOrigin raises its notification; its setter
                    // writes the same integer back but stops there because it only acts on a
                    // change.
                    this.GestationalAgeOrigin = (GestationalAgeOrigin)_gestationalAgeOrigin_EF;
                }
            }
        }

       
        [Obsolete("No not use this.")]
        public string OBGraphs { get; set; }

        // 当前PatientInfo相对应的ExamInfo
        public ExamInfo ExamInfo { get; internal set; }

        private IDisposable ResetGestationalAgeOriginBreaker()
        {
            // Disposing the returned handle ends the pause, as the using blocks in the date
            // setters do.
            return _gestationalAgeOriginBreaker.PauseProcessing();
        }

        public IDisposable LockOnClone()
        {
            // Hold the returned handle while copying values in; until it is disposed the date and
            // age setters skip their derivations.
            return _cloneTransaction.PauseProcessing();
        }

    }
}
