/*
 * Defines adorners with settable visibility that raise IsVisibleChanged and Updated and accept
 * CheckModify and Reload. IECGTraceAdorner adds a read-only HeartRate. ISychroAdornerContainer
 * adds and removes these adorners.
 */
using System;
using Alsaren.DataManager;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.Adorners
{
    public interface ISychroAdorner : IAdorner
    {
        bool IsVisible { get; set; }

        event EventHandler IsVisibleChanged;
        event EventHandler Updated;

        void CheckModify(UpdateIdEnum modificationType);
        void Reload();
    }

    public interface IECGTraceAdorner : ISychroAdorner
    {
        double HeartRate { get; }
    }
}
