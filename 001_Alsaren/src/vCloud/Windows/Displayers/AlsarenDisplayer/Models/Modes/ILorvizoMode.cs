/*
 * Contract for a mode that holds an AlsarenImage with settable pixel width and height.
 * ImageChanged lets listeners react when the image is replaced.
 */
using System;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Modes;
using Alsaren.vCloud.Common.Vid2;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.Modes
{
    public interface ILorvizoMode
    {

        event EventHandler ImageChanged;

        AlsarenImage Image
        {
            get;
            set;
        }

        double PixelWidth
        {
            get;
            set;
        }

        double PixelHeight
        {
            get;
            set;
        }
    }
}
