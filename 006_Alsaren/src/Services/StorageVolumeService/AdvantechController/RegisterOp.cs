/*
 * Records one register operation on a device. The addresses and expected value are held as
 * strings, along with the value read back and a three-state result.
 */
namespace Alsaren.Services.StorageVolumeService.AdvantechController
{
    internal class RegisterOp
    {
        public int Number { get; set; }

        public string DeviceAddress { get; set; }

        public string RegisterAddress { get; set; }

        public string ExpectedValue { get; set; }

        public string ReadedValue { get; set; }

        /// <summary>
        /// Nullable, so a result that is not yet set stays distinct from true or false.
        /// </summary>
        public bool? Verified { get; set; }

        /// <summary>
        /// Starts every string empty rather than null, so callers can compare or print them without
        /// null checks.
        /// </summary>
        public RegisterOp()
        {
            Number = 0;
            DeviceAddress = string.Empty;
            RegisterAddress = string.Empty;
            ExpectedValue = string.Empty;
            ReadedValue = string.Empty;
            Verified = null;
        }
    }
}
