// Written for the build: declared nowhere in the sources; only the members its callers use, as
// MeasureServiceImpl.MeasurementSettings implements them.
using System;
using System.Collections.Generic;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Parameters;

namespace Alsaren.Modules.MeasureModule
{
    /// <summary>
    /// SettingChanged carries a string payload. DefaultStatistic is the only property callers can
    /// set; SetPSA and SetPPSACoefficient are the other members that write values.
    /// </summary>
    public interface IMeasurementSettings
    {
        event EventHandler<NotifyEventArgs<string>> SettingChanged;

        INamedList<ParameterBase> Parameters { get; }

        int ResultDigits { get; }

        double AutoSnapThreshold { get; }

        bool ShowGA { get; }

        bool ShowEDD { get; }

        bool ShowPercentile { get; }

        bool AutoEFWCalculator { get; }

        bool AddOneWeekForEDD { get; }

        bool ShowBriefAnnotation { get; }

        bool IsSaveMeasureAdornerToClipBoard { get; }

        Unit GAUnit { get; }

        string EFWTable { get; }

        string EFWUnit { get; }

        Unit LengthTypeUnit { get; }

        Unit HighFrequencyProbeLengthUnit { get; }

        StatisticEnum DefaultStatistic { get; set; }

        /// <summary>
        /// Typed as a mutable List&lt;string&gt; rather than a read-only list.
        /// </summary>
        List<string> WorksheetOBSequence { get; }

        float GetCurrentExamBSA();

        /// <summary>
        /// Returns DateTime?, so callers must handle a null result.
        /// </summary>
        DateTime? GetCurrentPatientBirthday();

        float GetCurrentExamPSA();

        float GetCurrentExamPPSACoefficient();

        /// <summary>
        /// Both setters take a float, the same type the matching GetCurrentExam methods return.
        /// </summary>
        void SetPSA(float psa);

        void SetPPSACoefficient(float ppsaCoefficient);
    }
}
