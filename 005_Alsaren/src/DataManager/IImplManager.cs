using System;

namespace Alsaren.DataManager
{
    public enum ParamCategoryEnum : int
    {
        Default = 0,
        UIControls = 1,
        Display = 2,
        DM = 3,
        Acq = 4,
        FlowTable = 5,
        TissueTable = 6,
        DLUT_CFMCLUT = 7,
        /// <summary>
        /// Shares value 7 with DLUT_CFMCLUT, so the two names are interchangeable and ToString may
        /// show either.
        /// </summary>
        CFAmplTable  = 7,
        CFVaronTable = 8,
        CFVarOffTable = 9,
        CFTranspTable = 10,
        // New tables should be added here, incrementing the Base value...

        Next = 17,
        Unknown = Int32.MaxValue,
        // Written for the build: the name the 4D pages give the default category.
        Normal = Default,
    }


    public enum UpdateIdEnum : int
    {
        /// <summary>
        /// Negative values mark no real update and sit outside the numbered range that starts at 0.
        /// </summary>
        Unknown = -2, NoUpdate = -1,

        // UiControls procid for IUIControlsProc interface
        Add = 0,
        Application,
        BaseLine,
        ColorTable,
        Delete,
        DopplerVelocity,
        DynamicControl,
        FrameRate,
        Flush,
        Focus,
        Geometry,
        HeartRate,
        ParameterChange,
        ProbeChanged,
        RFProcessing,
        ScanSpaceChanged,
        Start,
        Stop,
        Tgc,
        TrueSpace,
        /// <summary>
        /// LastBit ends the UI control ids at 19; Draw jumps to 100 and the later members count up
        /// from there.
        /// </summary>
        LastBit,
        Draw = 100,

        Enter2DFreeze,
        Leave2DFreeze,

        EnterTMFreeze,
        LeaveTMFreeze,
        
        FlushRecord,
        FrameProcessingSetupStart,
        FrameProcessingSetupEnd,
        LiveTmBaseTime,
        SaveStart,
        SaveEnd,
        PauseScanChanged,
        FrameEvent,
        FirstFrame,
        FirstTMFrame,
        FirstFrameSetup,
        ProcessingChanged,

        // v3d
        Update4DUIControls,  
        V3DFreeze,           
        ReleaseV3DLock,      
        Freeze4D,            
                             
        // 3d error note from v3d lib
        V3DFatalError,       
        V3DLoadDataError,    
        RT3DFatalError,      
                             
        // v3d callback
        Display3DRendering,  
        
        // VolumeCallback
        AlsarenCompleteVolume,

        // soundSpeed analysicsDone
        SoundSpeedAnalysDone,
        /// <summary>
        /// Members are numbered by position, so inserting one in this block shifts every value
        /// after it.
        /// </summary>
        ECGTraceUpdateCallBack,
        LiveSetupStart,
        LiveSetupEnd,
        FrameRendered,


        // provide external access to the PostProcessed Frames, by the RenderCache (below the camera, DUrender, DTRender)
        PostProcessFrameGenerated,

        STIC3DFreeze,
        STIC3DSuccess,

        //Procid for PView 7.0 ROI
        PViewRoi,
        PViewVelocity,
        TherapyIFinished,
        EcgV2TrigPoint,
        VocalLibReady,
        BY_ANGLE_UPDATE,
    }
}
