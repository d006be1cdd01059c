namespace Alsaren.Modules.MeasureModule.Formulas {
    public static class UrologyFormulas
    {

        /// <summary>
        /// <para>BND = BNR - BNS;</para>
        /// </summary>
        /// <returns></returns>
        public static float BND(float bnr, float bns)
        {
            return bnr - bns;
        }
        /// <summary>
        /// <para>舱压的公式中RUV = d1 * d2 * 5.9f - 14.9f;</para>
        /// </summary>
        /// <returns></returns>
        public static float RUV(float d1, float d2)
        {
            // A linear fit on the two diameters; small products give a negative volume, since
            // there is no floor.
            return d1 * d2 * 5.9f - 14.9f;
        }
        /// <summary>
        /// <para>舱压的公式中ppsad = psa / (float)prostateVolume; // psad = psa / prostateVolume </para>
        /// </summary>
        /// <returns></returns>
        public static float PSAD(float psa, float prostateVolume)
        {
            // A zero prostate volume yields infinity.
            return psa / prostateVolume;
        }

        /// <summary>
        /// <para>PPSA = prostateVolume * ppsaCoefficient</para>
        /// </summary>
        /// <returns></returns>
        public static float PPSA(float prostateVolume, float ppsaCoefficient)
        {
            return prostateVolume * ppsaCoefficient;
        }

    }
}
