/*
 * Declares the pre-3D ROI operations, several of them switched on or off by a checked flag, and an
 * indicator enum whose values 0 to 4 name the global, A, B, C and 3D visual areas.
 */
using Alsaren.Enums;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.FourDMode
{
    public interface IPre3DRoiFunction
    {
        void ExecuteCurve(bool isChecked);
        void ExecuteFixedRoi(bool isChecked);
        bool Enabled { get;}
        void SwitchRoiControl();
        void ExecuteRoiSize(bool isChecked);
        void EditRoi(bool b);
        bool ClearRenderRoiCurve();
        void OnStart3D();
        void OnGotoPre3D();
    }

    public enum VisualAreaIndicator
    {
        Gloable = 0,
        A = 1,
        B = 2,
        C = 3,
        ThreeD = 4,
    }
}
