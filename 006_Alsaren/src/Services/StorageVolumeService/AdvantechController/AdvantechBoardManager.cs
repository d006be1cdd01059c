/*
 * Drives an embedded board through a native library. Initialize checks that EAPI_1.dll exists in
 * the system folder or under windir\SysWOW64, initializes the library, writes the configured I2C
 * registers through I2CManager and then creates a FanManager. The shared _state gates everything:
 * backlight calls work only while it is Initialized, Initialize runs only from UnInitialized, and
 * Terminate moves Initialized to Destroyed. Each backlight id goes to the VGA brightness API
 * except the touch id, which is routed to the fan manager's system-fan PWM. Native failures are
 * logged and turned into false or 0 rather than thrown to callers.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Services.StorageVolumeService.AdvantechController
{
    public class AdvantechBoardManager
    {
        /// <summary>
        /// Single shared instance, created on the first read of Instance; the constructor is
        /// private, so all callers share one _state.
        /// </summary>
        private static AdvantechBoardManager _instance;
        public static AdvantechBoardManager Instance
        {
            get
            {
                return _instance ?? (_instance = new AdvantechBoardManager());
            }
        }

        /// <summary>
        /// Created only by a successful Initialize and null before that; the touch backlight paths
        /// reach it only after the Initialized check.
        /// </summary>
        private FanManager _fanManager;

        /// <summary>
        /// Lifecycle: UnInitialized at construction or after HormResetState, Initialized after a
        /// successful Initialize, Destroyed after Terminate.
        /// </summary>
        private AdvantechBoardStateEnum _state;

        public AdvantechBoardStateEnum State
        {
            get { return _state; }
        }

        private AdvantechBoardManager()
        {
            _state = AdvantechBoardStateEnum.UnInitialized;
            Logger.WriteLineInfoIf(_debug,"Advantech board UnInitialized");
        }

        /// <summary>
        /// Puts the state back to UnInitialized so Initialize will run again, for example after
        /// Terminate left it Destroyed; it calls no native code and keeps the existing FanManager.
        /// </summary>
        public void HormResetState()
        {
            _state = AdvantechBoardStateEnum.UnInitialized;
            Logger.WriteLineInfoIf(_debug, "Advantech board UnInitialized");
        }

        /// <summary>
        /// Uninitializes the native library only when the state is Initialized and the DLL is still
        /// found at one of the two paths; in every other case the state is left as it was.
        /// </summary>
        public void Terminate()
        {
            try
            {
                if (_state == AdvantechBoardStateEnum.Initialized)
                {
                    string currentPath1 = System.Environment.GetFolderPath(System.Environment.SpecialFolder.System);
                    string currentPath2 = System.Environment.GetEnvironmentVariable("windir");
                    var path1 = currentPath1 + @"\EAPI_1.dll";
                    var path2 = currentPath2 + @"\SysWOW64\EAPI_1.dll";
                    if (System.IO.File.Exists(path1) || System.IO.File.Exists(path2))
                    {
                        SusiEcBoard.EApiLibUnInitialize();
                        _state = AdvantechBoardStateEnum.Destroyed;
                        Logger.WriteLineInfoIf(_debug,"Advantech board Terminate");
                    }
                }
                Logger.WriteLineInfoIf(_debug, "Advantech board Terminate failed,status {0}",_state);
            }

            catch (System.Exception ex)
            {
                Logger.WriteLineInfoIf(_debug,
                    ex.Message + "\r\n\r\n" + ex.StackTrace
                    );
                return;
            }
        }

        /// <summary>
        /// Returns false without touching hardware unless the state is Initialized.
        /// </summary>
        public bool SetBacklightValue(uint id, double value)
        {
            if (_state != AdvantechBoardStateEnum.Initialized)
            {
                Logger.WriteLineInfoIf(_debug, "Advantech board set backlight failed,status {0}", _state);
                return false;
            }
            if (AdvantechConsts.ByIdTypeTouch == id)
            {
                return SetTouchBacklight(value);
            }
            try
            {
                // Convert.ToUInt32 rounds to the nearest integer, with halves going to even, so
                // 42.5 becomes 42. A negative input throws OverflowException, which the general
                // catch turns into false. Values above 100 are clamped, so 150 becomes 100.
                uint backlightValue = System.Convert.ToUInt32(value);
                backlightValue = (System.Math.Min(100, backlightValue));
                backlightValue = (System.Math.Max(0, backlightValue));

                //strange ,it says percentage, one is brightness,the other is opacity
                uint retVal = SusiEcVga.EApiVgaSetBacklightBrightness(id, 100 - backlightValue);
                if (retVal != 0)
                {
                    Logger.WriteLineInfoIf(_debug, "SetBacklightValue() fail!");
                    Logger.WriteLineInfoIf(_debug, "SetBacklightValue() fail! Error Code=0x" + System.Convert.ToString(retVal, 16));
                    return false;
                }
                return true;
            }
            catch (System.DllNotFoundException e)
            {
                Logger.WriteLineInfoIf(_debug, "DllNotFoundException: " + e.Message);
            }
            catch (System.EntryPointNotFoundException e)
            {
                Logger.WriteLineInfoIf(_debug, "EntryPointNotFoundException: " + e.Message);
            }
            catch (System.Exception e)
            {
                Logger.WriteLineInfoIf(_debug,
                    e.Message + "\r\n\r\n" + e.StackTrace
                    );
            }
            return false;
        }

        /// <summary>
        /// Returns 0 when the state is not Initialized and also when the native read fails or
        /// throws, so a result of 0 cannot be told apart from an error.
        /// </summary>
        public double GetBacklightValue(uint id)
        {
            if (_state != AdvantechBoardStateEnum.Initialized)
            {
                Logger.WriteLineInfoIf(_debug, "Advantech board get backlight failed,status {0}", _state);
                return 0;
            }
            if (AdvantechConsts.ByIdTypeTouch == id)
            {
                return GetTouchBacklight();
            }

            // Initial value for the ref argument; it is used only if the native call succeeds,
            // because every failure path returns 0.
            uint backlightValue = 100;
            try
            {
                uint retVal = SusiEcVga.EApiVgaGetBacklightBrightness(id, ref backlightValue);

                if (retVal != 0)
                {
                    Logger.WriteLineInfoIf(_debug, "GetBacklightValue() fail!");
                    Logger.WriteLineInfoIf(_debug, "GetBacklightValue() fail! Error Code=0x" + System.Convert.ToString(retVal, 16));
                }
                else
                {
                    // Reverses the inversion done in SetBacklightValue: a driver reading of 70 is
                    // returned as 30.
                    return (100 - backlightValue);
                }
            }
            catch (System.DllNotFoundException e)
            {
                Logger.WriteLineInfoIf(_debug, "DllNotFoundException: " + e.Message);
            }
            catch (System.EntryPointNotFoundException e)
            {
                Logger.WriteLineInfoIf(_debug, "EntryPointNotFoundException: " + e.Message);
            }
            catch (System.Exception e)
            {
                Logger.WriteLineInfoIf(_debug,
                    e.Message + "\r\n\r\n" + e.StackTrace
                    );
            }
            return 0;
        }

        /// <summary>
        /// No clamping is done here; the raw value goes to the fan manager, which rounds it to a
        /// whole PWM value.
        /// </summary>
        private bool SetTouchBacklight(double value)
        {
            return _fanManager.SetSystemFanPwm(value);
        }

        /// <summary>
        /// Returns the PWM cached in FanManager, not a fresh hardware reading.
        /// </summary>
        private double GetTouchBacklight()
        {
            var backlightValue = _fanManager.GetSystemFanPwm();
            return backlightValue;
        }
        
        /// <summary>
        /// Passed as the condition to every WriteLineInfoIf call in this class.
        /// </summary>
        private bool _debug = false;
        public void Initialize()
        {
            

            // Initialize Iman
            try
            {

                // After Terminate the state is Destroyed, so HormResetState must be called before
                // this method will initialize again.
                if (_state != AdvantechBoardStateEnum.UnInitialized)
                {
                    Logger.WriteLineInfoIf(_debug,"Advantech can only initlize once after computer bootup");
                    return;
                }
                string currentPath1 = System.Environment.GetFolderPath(System.Environment.SpecialFolder.System);
                string currentPath2 = System.Environment.GetEnvironmentVariable("windir");
                var path1 = currentPath1 + @"\EAPI_1.dll";
                var path2 = currentPath2 + @"\SysWOW64\EAPI_1.dll";

                if (System.IO.File.Exists(path1) || System.IO.File.Exists(path2))
                {
                    uint retVal = SusiEcBoard.EApiLibInitialize();

                    // Either of these two return codes is accepted as success.
                    if (retVal == 0 || retVal == 0xFFFFFFFE)
                    {
                        // The register writes from the configuration file run before the state is
                        // set; I2CManager skips them when its read-back check finds them already
                        // in place.
                        var manager = new I2CManager();
                        manager.WriteRegister();
                        _state = AdvantechBoardStateEnum.Initialized;
                        Logger.WriteLineInfoIf(_debug, "Advantech board Initialized");
                        _fanManager = new FanManager();
                    }
                    else
                    {
                        Logger.WriteLineInfoIf(_debug,"iManager VGA EApiLibInitialize() failed! ErrorCode=0x" + System.Convert.ToString(retVal, 16));
                    }
                }
                else
                {
                    Logger.WriteLineInfoIf(_debug, "iManager VGA Load Library failed!, put EAPI_1.dll into system32 or SysWOW64 dir.");
                }
            }
            catch (System.DllNotFoundException e)
            {
               Logger.WriteLineInfoIf(_debug,"DllNotFoundException: " + e.Message);
                
            }
            catch (System.EntryPointNotFoundException e)
            {
                Logger.WriteLineInfoIf(_debug,"EntryPointNotFoundException: " + e.Message);
            }
            catch (System.Exception e)
            {
                Logger.WriteLineInfoIf(
                    _debug, 
                    e.Message + "\r\n\r\n" + e.StackTrace
                    );
            }

            // Logged every time, whether initialization succeeded, was skipped or failed.
            Logger.ForceWriteLine("AdvantechBoardManager Initialized");
        }

        /// <summary>
        /// Call this after Initialize; before that, both SetBacklightValue calls return false. 50
        /// and 90 are passed to ResourceManager.GetValue as fallback values.
        /// </summary>
        public void InitializeBackLight()
        {
            double mainMonitorBacklight = ResourceManager.GetValue("Product-GeneralSpecification", "MainMonitorBacklight", 50);
            double touchMonitorBacklight = ResourceManager.GetValue("Product-GeneralSpecification", "TouchMonitorBacklight", 90);
            SetBacklightValue(AdvantechConsts.ByIdTypeMainMoniotr, mainMonitorBacklight);
            SetBacklightValue(AdvantechConsts.ByIdTypeTouch, touchMonitorBacklight);
        }
    }
}
