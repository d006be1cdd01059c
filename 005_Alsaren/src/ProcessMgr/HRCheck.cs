namespace ProcessMgr
{
    /// <summary>
    /// Success is judged only by sign: any non-negative code, including flag bits such as Redraw,
    /// counts as success, and only negative values like Failed (high bit set) fail.
    /// </summary>
    public static class HRCheck
    {
        /// <summary>
        /// Method determines if  the specified return code is successful.
        /// </summary>
        public static bool SUCCEEDED(HRESULT hr)
        {
            if (hr < 0) 
                return false;

            return true;
        }

        /// <summary>
        /// Method determines if  the specified return code is successful.
        /// </summary>
        public static bool SUCCEEDED(TransactionResult hr)
        {
            if (hr < 0)
                return false;

            return true;
        }

        /// <summary>
        /// Method determines if  the specified return code is successful.
        /// </summary>
        public static bool SUCCEEDED(UpdateResultEnum hr)
        {
            if (hr < 0)
                return false;

            return true;
        }

        /// <summary>
        /// Method determines if  the specified return code is successful.
        /// </summary>
        public static bool SUCCEEDED(ParamResult hr)
        {
            if (hr < 0)
                return false;

            return true;
        }

        public static bool ReturnCodeSet(ParamResult result, ParamResult mask)
        {
            // True only when the result succeeded and carries every bit in mask; a Failed code
            // never matches, even though its bits may overlap the mask.
            return SUCCEEDED(result) && (result & mask) == mask;
        }
    }
}
