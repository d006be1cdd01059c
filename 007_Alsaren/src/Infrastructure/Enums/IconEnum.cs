namespace Alsaren.Infrastructure.Enums
{
    public enum IconEnum
    {
        /// <summary>
        /// Values 1 to 13 are fixed. Later members count on from 13, so inserting a member in the
        /// middle shifts every value after it.
        /// </summary>
        None = 0,

        ArchiveIcon = 1,

        AutoCineIcon = 2,

        BodyPatternIcon = 3,

        BlueToothIcon = 4,

        CancelIcon = 5,

        CenterLineIcon = 6,

        CommentsIcon = 7,

        ContinueIcon = 8,

        CursorType1Icon = 9,

        CursorType2Icon = 10,

        CursorType3Icon = 11,

        CursorType4Icon = 12,

        CursorType5Icon = 13,

        // Written for the build: the cursor shapes the auxiliary line (016) draws for the five cursor types.
        MouseShapeCross = CursorType1Icon, MouseShapeBias = CursorType2Icon, MouseShapeBiasCross = CursorType3Icon,
        MouseShapeRightBiasCross = CursorType4Icon, MouseShapeRectangularCross = CursorType5Icon,

        Delete,

        DeleteAll,

        DeleteEmail,

        DeletePatientIcon,

        DeletExamIcon,

        Dual,

        DualImageIcon,

        DuplexIcon,

        ECGIcon,

        EditIcon,

        Ellipse,

        EmailIcon,

        EndExamIcon,

        ExitToScanIcon,

        ExitLcdTestIcon,

        FixROI,

        FullScreenZoomIcon,

        ImportIcon,

        InverseSelectIcon,

        InvertIcon,

        LeftCommentArrow,

        LeftRightIcon,

        LockROI,

        Mcut,

        MeasureIcon,

        MultipleAngleIcon,

        NeedleEnhanceIcon,

        NewExamIcon,

        NewPatientIcon,

        PrintIcon,

        ProbApplicationIcon,

        QuadImageIcon,

        Quad,

        Rectangle,

        Recycle,

        RenameIcon,

        ReportIcon,

        ResetIcon,

        RightCommentArrow,

        ROI4CurveIcon,

        ROIRectangleIcon,

        ROITopCurveIcon,

        SaveExitIcon,

        SaveIcon,

        SearchIcon,

        SelectAllIcon,

        SelectAllPatientIcon,

        SelectCurrentPatientIcon,

        SendIcon,

        Single,

        SingleCineIcon,

        SingleImageIcon,

        StartEnd3DIcon,

        StartEnd4DIcon,

        SystemSettingIcon,

        ToDVDIcon,

        ToServerIcon,

        ToUsbIcon,

        ToMoreIcon,

        TriplexIcon,

        TViewIcon,

        UnSelectPatient,

        UpDownIcon,

        ViewIcon,

        VTissueIcon,

        WholePageIcon,

        WideViewIcon,

        ExportAsVRD,

        ExportAsDICOM,

        ExportAsImage,

        ElastrographyIcon,

        ContrastIcon,

        D3AdvancedIcon,

        D3SrvIcon,

        SimultaneousTFIcon,

        UserManul,
        /// <summary>
        /// These four names match FreeViewDirectionEnum by name only. Their values differ.
        /// </summary>
        LeftRight,
        RightLeft,
        UpDown,
        DownUp,

        /// <summary>
        /// for FreeView route type
        /// </summary>
        Line,
        /// <summary>
        /// for FreeView route type
        /// </summary>
        Polyline,


        /// <summary>
        /// Curve and Pathway also follow FreeViewRouteEnum by name only.
        /// </summary>
        Curve,


        Pathway,


        FreeView,

        ContrastAutosave,
        ContrastBurst,
        ContrastQuit,
        ContrastSaveSettings,
        ContrastScan2D,
        ContrastStart,
        ContrastStop,
        ContrastAnalysis,

        Copy,
        MagicCut,
        MPR,

        DoctorMale,
        PatientMale,

        NetworkConnection,
        Network,
        USB,
        Clock,
        UserEdit,

        Diagnostic,
        Warning,
        PPI,
        PulseWaveVelocity,
        QuestionMark,
        MsgTips,
        Worklist,

        AutoFrequency,
        DepthMapping,
        UnDo,
        ReDo,
        ReEdit,
        Reset,
        RotateReset,

        TPI,
        VFlash,
        Vocal,
        VocalDone,
        // placeholder of a clip image whose thumbnail is not cached yet
        NoCache,
        // icons of the 016 view models that none of the above shows
        Refresh,
        Confirm,
        Uninstall,
        UsbEnable,
        FirmwareUpgrade,
        // the icon the image-maintain window's delete button names, and the report window's
        FrenchRuler, Images_low, PrintImageAll, patientRecordPicture,
        // Written for the build: the name the comment module (013) gives the annotation icon.
        AnnoteIcon = CommentsIcon,
        // names the 016 view models give the icons above
        Bluetooth = BlueToothIcon, BlueTooth = BlueToothIcon, DeleteExam = DeletExamIcon, Email = EmailIcon,
        EndExam = EndExamIcon, NewExam = NewExamIcon, Report = ReportIcon, ViewReport = ReportIcon, View = ViewIcon,
        Save = SaveIcon, SAVE = SaveIcon, CBOARD_SAVE = SaveIcon, SaveExit = SaveExitIcon, SAVE_AND_EXIT = SaveExitIcon,
        cursor_double_right = SaveExitIcon, Search = SearchIcon, Openfile = SearchIcon, backup = ResetIcon,
        Select = SelectCurrentPatientIcon, SelectAll = SelectAllIcon, SELECTALL = SelectAllIcon,
        DeSelectAll = UnSelectPatient, ADMIN_LOGIN_HOLDING = UnSelectPatient, UnSelectIcon = UnSelectPatient,
        Send = SendIcon, COMMUNICATION_UPLOAD = SendIcon, ADMIN_SELECTED = ContinueIcon, StartImportingIcon = ImportIcon,
        Import = ImportIcon, Selectall = SelectAllIcon, Unselect = UnSelectPatient,
        Usb = ToUsbIcon, USBControl = ToUsbIcon, UsbDiscIcon = ToUsbIcon, Dvd = ToDVDIcon, ROM = ToDVDIcon,
        DvdDiscIcon = ToDVDIcon, Server = ToServerIcon, StorageServerIcon = ToServerIcon, More = ToMoreIcon,
        EDIT = EditIcon, RENAME_PROBE = RenameIcon, RESET = ResetIcon, DELETE_CATEGORY_DIALOG = Delete,
        FILE_ITEM = DeleteAll, Clear = DeleteAll, FullScreen = FullScreenZoomIcon, ImageDisplay_ExitZoom = ExitLcdTestIcon,
        manual = UserManul, ImageAreaFormat_fw = SingleImageIcon, ImageAreaFormat_bw = DualImageIcon,
        ImageAreaFormat_fbw = QuadImageIcon, EXPORT_VRD_FORMAT = ExportAsVRD, EXPORT_DICOM_FORMAT = ExportAsDICOM,
        EXPORT_IMAGEFORMAT = ExportAsImage,
        // icons of the 016 measure, touch-panel, 4D and CBI view models that none of the above shows
        Icon_OBGraph = patientRecordPicture + 1, Icon_DataViewer, Icon_FetalMeasurement, ShakeOff, Close, Target, 兩份比對,
        // names those view models give the icons above
        Icon_Comment = CommentsIcon, Icon_BodyMark = BodyPatternIcon, Icon_Setting = SystemSettingIcon,
        MeasureItem_Master_SelectAll = SelectAllIcon, Edit = EditIcon, Print = PrintIcon,
        // icons of the 016 touch-panel view models that none of the above shows
        ProbeNotesSave = 兩份比對 + 1, HARMONIC, TISSUE, DUALVISUALFREQ, SyncDisplay, MicroImaging, PanelTDI, M_Mode, PWVStart, PWVStop,
        VCOMMAND, SyncTimeline, DOWNLOAD, ImagesReturnIcon, ImagesSavetopresetsIcon, StartIcon, NoTestIcon, Function, Add, Stop, YellowMeasureSetCancel,
        // names the touch-panel view models give the icons above
        NewPatient = NewPatientIcon, Archive = ArchiveIcon, Comments = CommentsIcon, ProbApp = ProbApplicationIcon,
        Measure = MeasureIcon, SysSetting = SystemSettingIcon, BodyPattern = BodyPatternIcon, Duplex = DuplexIcon,
        CenterLine = CenterLineIcon, NeedleEnhance = NeedleEnhanceIcon, pView = WideViewIcon, tView = TViewIcon,
        ECG = ECGIcon, CineSingle = SingleCineIcon, ElasticImage = ElastrographyIcon, Invert = InvertIcon,
        DopplerInvert = InvertIcon, Reverse = InvertIcon, LEFTRIGHT_FORMAT = LeftRightIcon, UPDOWN_FORMAT = UpDownIcon,
        Exit = ExitToScanIcon, Frequency = AutoFrequency,
        Redo = ReDo,
        // names the client's comment view model (001) gives the delete and delete-all icons
        icon_shape_new_shapeeraser = Delete, icon_shape_new_delete = DeleteAll,
        // icons of the RF data page that none of the above shows, and the names it gives the others
        Freeze = YellowMeasureSetCancel + 1, SingleHarmonic, cardExport,
        delete = Delete, SelectTextAll = SelectAllIcon, Unselectall = UnSelectPatient,
        // the name the tutorials page gives the settings icon
        Settings = SystemSettingIcon,
        // icons of the CBI page that none of the above shows, and the names it gives the others
        CBITherapy = cardExport + 1, CBIHarm, CBIDestroy, CBIAutoSave, CBIAnalysis, CBIParametricImaging,
        CBILaunch = StartIcon, CBIStop = Stop, CBIQuit = ImagesReturnIcon, CBISave = ImagesSavetopresetsIcon,
        ImageFormat = LeftRightIcon, ImageFormatI = UpDownIcon,
        // the render ROI's curve and fix toggles of the 3D pre-ROI page (016 FourD EditRoiViewModel)
        ImageConvert3DRoiEditCurvePath = ROITopCurveIcon, ImageConvert3DRoiFixRoiPath = FixROI,
        // the names the 3D/4D mode pages (016 FourD ModeViewModels) give the icons above, then those none shows
        C3DSart = StartEnd3DIcon, Start = StartIcon, SRV = D3SrvIcon, Revocation = UnDo, Renew = Reset, Rebuild = ReDo,
        Start4D = StartEnd4DIcon, BackTo4D = StartEnd4DIcon, SliceViewOpen = Mcut, Cuts = Mcut, SavePreset = ImagesSavetopresetsIcon,
        SmartVolumeCalc = Vocal, Done = VocalDone, ContinuePlayback4D = ContinueIcon, OpacityMap = DepthMapping,
        Roi = ROIRectangleIcon, Lock = LockROI, Pin = FixROI, ReEditFourDModeKey = ReEdit, RedoFourDModeKey = ReDo,
        AdjustTISSUE = VTissueIcon,
        Back = CBIParametricImaging + 1, Rotate, Box, SliceViewClose, Next, Previous,
    }
}
