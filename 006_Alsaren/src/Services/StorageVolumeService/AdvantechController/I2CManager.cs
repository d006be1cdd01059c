/*
 * Applies a list of I2C register writes described in an XML file and can read them back to check
 * them. The constructor loads the list from AdvantechController.xml, then sets the native I2C mode
 * to WordOffset and reads the bus frequency. WriteRegister first checks HasWrote, which reads back
 * a subset of the registers and compares them with their expected values; if any match, it writes
 * nothing. Otherwise it writes every entry in file order. Reads fill ReadedValue on each
 * RegisterOp, and VerifyRegister sets Verified by a case-insensitive text comparison.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Services.StorageVolumeService.AdvantechController
{
    internal class I2CManager
    {
        private enum I2CMode : uint
        {
            Invalid = 0,
            ByteOffset = 1,
            WordOffset = 2
        }

        /// <summary>
        /// Exposes the live list rather than a copy; entries keep the ReadedValue and Verified
        /// results of the last read.
        /// </summary>
        public List<RegisterOp> RegisterOps
        {
            get { return _registerOps; }
        }

        /// <summary>
        /// Holds the SMBus frequency of bus 0, as set by the native call made in InitI2C.
        /// </summary>
        public uint Frequence
        {
            get
            {
                return _frequence;
            }
        }

        /// <summary>
        /// True when any entry whose register address ends in "8531" or "8540" reads back equal to
        /// its expected value. Every access performs native reads. If no entry has either suffix,
        /// the result is false and WriteRegister writes everything.
        /// </summary>
        private bool HasWrote
        {
            get
            {
                bool hasWrote = false;
                var register1 =
                    _registerOps.Where(op => op.RegisterAddress.EndsWith("8531") || op.RegisterAddress.EndsWith("8540"))
                        .ToList();
                VerifyRegister(register1);
                foreach (var registerOp in register1)
                {
                    if (registerOp.Verified.Equals(true))
                    {
                        hasWrote = true;
                        break;
                    }
                }
                return hasWrote;
            }
        }

        private uint _frequence;
        private bool _debug = false;

        /// <summary>
        /// Filled once in the constructor. It is empty when the file is missing, fails to load or
        /// has the wrong root, and then WriteRegister does nothing.
        /// </summary>
        private readonly List<RegisterOp> _registerOps = new List<RegisterOp>();
        public I2CManager()
        {
            InitRegisterOps();

            InitI2C();
        }

        private const string RegisterOpRootelement = "RegisterOps";
        private const string RegisterOpElement = "RegisterOp";
        private const string AddressAttr = "Address";
        private const string ValueAttr = "Value";
        private const string I2CDeviceElement = "I2CDevice";
        /// <summary>
        /// Expects a RegisterOps root with an optional I2CDevice element, whose Address is shared
        /// by every entry, and RegisterOp descendants that each carry Address and Value. An entry
        /// lacking either attribute is logged and skipped.
        /// </summary>
        private void InitRegisterOps()
        {
            var path = Path.Combine(ServiceManager.RootPath, @"..\etc\systemsetting",  "AdvantechController.xml");
            if (!File.Exists(path)) return;
            try
            {
                XDocument xdocument = XDocument.Load(path);
                XElement root = xdocument.Root;
                // If the root element has any other name, the whole file is ignored.
                if (root == null || !root.Name.LocalName.Equals(RegisterOpRootelement)) return;
                // Stays empty when there is no I2CDevice Address, and every RegisterOp then gets
                // an empty device address.
                var device = string.Empty;
                var deviceElement = root.Element(I2CDeviceElement);
                if (deviceElement != null)
                {
                    var deviceAttr = deviceElement.Attribute(AddressAttr);
                    if (deviceAttr != null)
                    {
                        device = deviceAttr.Value;
                    }
                }
                var registerOpelements = root.Descendants(RegisterOpElement);
                foreach (var element in registerOpelements)
                {
                    var addressAttr = element.Attribute(AddressAttr);
                    var valueAttr = element.Attribute(ValueAttr);

                    if (addressAttr != null && valueAttr != null)
                    {
                        // Number is the element's position among all RegisterOp elements, counting
                        // skipped ones, so numbers can have gaps: if the second element lacks
                        // Value, the stored entries get 0 and 2.
                        RegisterOp registerOp = new RegisterOp
                        {
                            Number = registerOpelements.ToList().IndexOf(element),
                            DeviceAddress = device,
                            RegisterAddress = addressAttr.Value,
                            ExpectedValue = valueAttr.Value
                        };
                        _registerOps.Add(registerOp);
                    }
                    else
                    {
                        Logger.WriteLineInfoIf(_debug,
                            "RegisterOp is invalid, no DeviceAddress or Value."
                            );
                    }
                }

            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Both native steps run even if the first one fails; failures are only logged.
        /// </summary>
        private void InitI2C()
        {



            try
            {
                // Selects WordOffset mode before any transfer made by this class.
                uint dwMode = (uint)I2CMode.WordOffset;
                uint retVal = SusiEcI2C.EApiSetI2CMode(dwMode);
                if (retVal != 0)
                {
                    Logger.WriteLineInfoIf(_debug,
                        "InitI2C() EApiSetI2CMode fail!");
                    Logger.WriteLineInfoIf(_debug,
                        "InitI2C() EApiSetI2CMode fail! Error Code=0x" + System.Convert.ToString(retVal, 16));


                }

                // Bus 0 is the only bus used; the read and write transfers below also pass 0x0.
                retVal = SusiEcI2C.EApiGetI2CSMBFrequency(0x0, ref _frequence);
                if (retVal != 0)
                {
                    Logger.WriteLineInfoIf(_debug, "InitI2C() EApiGetI2CSMBFrequency fail!");
                    Logger.WriteLineInfoIf(_debug, "InitI2C() EApiGetI2CSMBFrequency fail! Error Code=0x" + System.Convert.ToString(retVal, 16));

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


        }

        /// <summary>
        /// Entries are written in list order. A value that fails to parse (null bytes) or a nonzero
        /// native result stops the loop and leaves later entries unwritten, while an exception
        /// skips only the current entry.
        /// </summary>
        public void WriteRegister()
        {
            if (HasWrote) return;
            foreach (var registerOp in _registerOps)
            {
                uint deviceAddress = ByteUtil.HexStringToUint(registerOp.DeviceAddress);
                var registerAddress = registerOp.RegisterAddress;
                var value = registerOp.ExpectedValue;
                uint registerOffset = ByteUtil.HexStringToUint(registerAddress);
                // The byte count of the value sets the transfer length, so a two-byte value writes
                // two bytes starting at the offset.
                var bytes = ByteUtil.HexStringToBytes(value);
                if (bytes == null) return;
                uint writeLength = (uint)bytes.Length;

                try
                {

                    unsafe
                    {
                        // Pins the array so its address stays fixed for the duration of the native
                        // call.
                        fixed (byte* p = bytes)
                        {
                            uint retVal = SusiEcI2C.EApiI2CWriteTransfer(0x0,
                                deviceAddress, registerOffset, p, writeLength);
                            if (retVal != 0)
                            {
                                Logger.WriteLineInfoIf(_debug, "EApiI2CWriteTransfer() fail!");
                                Logger.WriteLineInfoIf(_debug, "EApiI2CWriteTransfer() fail! Error Code=0x" + System.Convert.ToString(retVal, 16));

                                return;
                            }
                        }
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
            }

        }

        /// <summary>
        /// Reads as many bytes as the expected value holds, so ReadedValue has a length comparable
        /// to ExpectedValue. It uses the same stop rules as WriteRegister.
        /// </summary>
        private void ReadRegister(List<RegisterOp> registerOps)
        {
            foreach (var registerOp in registerOps)
            {
                uint deviceAddress = ByteUtil.HexStringToUint(registerOp.DeviceAddress);
                var registerAddress = registerOp.RegisterAddress;
                var value = registerOp.ExpectedValue;
                uint registerOffset = ByteUtil.HexStringToUint(registerAddress);
                var bytes = ByteUtil.HexStringToBytes(value);
                if (bytes == null) return;
                uint readLength = (uint)bytes.Length;
                byte[] readBuffer = new byte[readLength];
                try
                {

                    unsafe
                    {
                        fixed (byte* p = readBuffer)
                        {
                            uint retVal = SusiEcI2C.EApiI2CReadTransfer(0x0,
                                deviceAddress, registerOffset, p, readLength, readLength);
                            if (retVal != 0)
                            {
                                Logger.WriteLineInfoIf(_debug, "EApiI2CReadTransfer() fail!");
                                Logger.WriteLineInfoIf(_debug, "EApiI2CReadTransfer() fail! Error Code=0x" + System.Convert.ToString(retVal, 16));
                                return;
                            }
                            // BitConverter gives "12-AB" for the bytes 0x12 and 0xAB; removing the
                            // dashes and adding the prefix yields "0x12AB".
                            var readedValue = BitConverter.ToString(readBuffer).Replace("-", "");
                            registerOp.ReadedValue = "0x" + readedValue;
                        }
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
            }

        }

        /// <summary>
        /// Reads back every configured entry.
        /// </summary>
        public void ReadRegister()
        {
            ReadRegister(_registerOps);
        }

        /// <summary>
        /// ReadedValue is "0x" followed by uppercase hex, so an expected value of "0x12ab" verifies
        /// but "12AB" does not. An entry whose read failed keeps its previous ReadedValue.
        /// </summary>
        private void VerifyRegister(List<RegisterOp> registerOps)
        {
            ReadRegister(registerOps);
            foreach (var registerOp in registerOps)
            {
                var value1 = registerOp.ExpectedValue;
                var value2 = registerOp.ReadedValue;
                registerOp.Verified = string.Compare(value1, value2, StringComparison.OrdinalIgnoreCase).Equals(0);
            }

        }

    }

}
