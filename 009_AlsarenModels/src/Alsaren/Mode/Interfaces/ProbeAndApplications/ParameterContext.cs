/*
 * Bundles the probe, application and optional mode that a parameter lookup works on. It exposes
 * the probe name and the application id and category as pass-through properties, read live from
 * those objects.
 */
using System;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ProbeAndApplications;

namespace Alsaren.Mode.Interfaces.ProbeAndApplications
{
    public class ParameterContext
    {
        public ParameterContext(IProbe probe, ApplicationInfo application, IMode mode)
        {
            Probe = probe ?? throw new ArgumentNullException(nameof(probe));
            Application = application ?? throw new ArgumentNullException(nameof(application));
            // Mode alone is accepted as null; the other two throw ArgumentNullException.
            Mode = mode;
        }

        public IProbe Probe { get; private set; }
        public ApplicationInfo Application { get; }
        public IMode Mode { get; private set; }

        public string ProbeName { get => Probe.Name; }
        public string ApplicationCategoryName { get => Application.CategoryName; }
        public string ApplicationId { get => Application.Id; }
    }
}
