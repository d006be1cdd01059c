namespace Alsaren.Acq
{
    /// <summary>
    /// Values are numbered explicitly, since dump files can record them.
    /// </summary>
    public enum AdcDumpType
    {
        /// <summary>
        /// Backward is the raw signal data without gap and fmod reduced.
        /// </summary>
        Backward = 0,
        /// <summary>
        /// Forward is processed by firmware and sent to software.
        /// </summary>
        Forward = 1,
        /// <summary>
        /// Replay is reset the forward data through firmware and compare it
        /// to the forward data in dump file.
        /// </summary>
        Replay = 2,
        /// <summary>
        /// Recover is recover the original forward data through Backward
        /// dump file. This will make it consistent to replay.
        /// </summary>
        Recover = 3,
        /// <summary>
        /// OpenCL debug flag.
        /// </summary>
        OpenCLDbg = 4,
        /// <summary>
        /// Dump Parameters
        /// </summary>
        DumpParams = 5,
    }
    /// <summary>
    /// Control the dump mode, AdcDumpType.DumpParams only support in RF mode.
    /// </summary>
    public enum AdcDumpMode
    {
        /// <summary>
        /// Both = 0 is the default, dumping ADC and RF data together.
        /// </summary>
        Both = 0,
        Adc = 1,
        /// <summary>
        /// The only mode that supports AdcDumpType.DumpParams.
        /// </summary>
        Rf = 2,
    }
}
