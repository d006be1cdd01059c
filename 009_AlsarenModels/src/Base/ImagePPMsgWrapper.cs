/*
 * Empty placeholder class marked obsolete, so any reference to it is flagged with the attached
 * message; it holds no state and has only a parameterless constructor.
 */
using System;
using Alsaren.Acq;
using Alsaren.DataTypes;
using Alsaren.Enums;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.SpecificImpl.Functions;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base;

namespace Alsaren.Models.Base
{
    [Obsolete("Sam: We need to communicate with ProcessManager for the correct version of data from ImagePP")]
    public class ImagePPMsgWrapper
    {
        public ImagePPMsgWrapper() { }
    }
}
