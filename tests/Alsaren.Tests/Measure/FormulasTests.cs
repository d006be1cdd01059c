/*
 * Checks the fetal weight and cardiac formulas against hand-worked expected values. Every formula
 * takes the same fixed set of measures. The formulas return float, and each result is compared
 * with a double through a shared relative tolerance. The theory maps a formula name to its call.
 * The other tests check which inputs give NaN instead of a number.
 */
using System;
using Alsaren.Modules.MeasureModule.Formulas;
using Xunit;

namespace Alsaren.Tests.Measure
{
    // Expected values are worked out by hand from the published forms (lengths in cm).
    public class FormulasTests
    {
        /// <summary>
        /// One shared set of measures for every formula, so each expected value in the theory is
        /// worked from these nine numbers.
        /// </summary>
        private const double Ac = 30, Fl = 6, Bpd = 9, Hc = 32, Ttd = 9, Aptd = 8.5, Fta = 60, Axt = 70, Sl = 5.5;

        private static void Near(double expected, float actual)
        {
            // The tolerance is relative, 1e-4 of the expected value: for 2489.0636 a result within
            // about ±0.249 passes, and an expected 0 would need an exact match. This keeps the
            // float rounding of the formulas from failing large results while still catching real
            // errors.
            Assert.True(Math.Abs(expected - actual) <= Math.Abs(expected) * 1e-4, $"expected {expected}, got {actual}");
        }

        [Theory]
        [InlineData("Hadlock1", 2489.0636)]
        [InlineData("Hadlock2", 2138.9469)]
        [InlineData("Hadlock3", 2250.0906)]
        [InlineData("Hadlock4", 2205.9720)]
        [InlineData("Hadlock5", 2240.2681)]
        [InlineData("Shepard", 2.5726)]
        [InlineData("Merz1", 2700.0)]
        [InlineData("Merz2", 2799.9677)]
        [InlineData("Hansmann1", 514.0705)]
        [InlineData("Tokyo", 2349.81)]
        [InlineData("Osaka", 2184.8575)]
        [InlineData("Campbell", 2.5018)]
        [InlineData("Shinozuka1", 2400.03)]
        [InlineData("Shinozuka2", 2216.43)]
        [InlineData("Shinozuka3", 1900.38)]
        [InlineData("Shepard_Warsof", 2287.4942)]
        [InlineData("Richards_Berkowitz", 2572.6458)]
        [InlineData("JSUM", 2400.03)]
        public void EachFetalWeightFormulaGivesItsPublishedValue(string formula, double expected)
        {
            float efw;
            // The name only chooses the call. Any name not matched here, not just "JSUM", falls
            // through to the JSUM formula.
            switch (formula)
            {
                case "Hadlock1": efw = EFWFormulas.Hadlock1(Ac, Hc); break;
                case "Hadlock2": efw = EFWFormulas.Hadlock2(Ac, Fl); break;
                case "Hadlock3": efw = EFWFormulas.Hadlock3(Ac, Fl, Bpd); break;
                case "Hadlock4": efw = EFWFormulas.Hadlock4(Ac, Fl, Hc); break;
                case "Hadlock5": efw = EFWFormulas.Hadlock5(Ac, Fl, Hc, Bpd); break;
                case "Shepard": efw = EFWFormulas.Shepard(Ac, Bpd); break;
                case "Merz1": efw = EFWFormulas.Merz1(Ac); break;
                case "Merz2": efw = EFWFormulas.Merz2(Ac, Bpd); break;
                case "Hansmann1": efw = EFWFormulas.Hansmann1(Bpd, Ttd); break;
                case "Tokyo": efw = EFWFormulas.Tokyo(Bpd, Aptd, Ttd, Fl); break;
                case "Osaka": efw = EFWFormulas.Osaka(Bpd, Fta, Fl); break;
                case "Campbell": efw = EFWFormulas.Campbell(Ac); break;
                case "Shinozuka1": efw = EFWFormulas.Shinozuka1(Ac, Bpd, Fl); break;
                case "Shinozuka2": efw = EFWFormulas.Shinozuka2(Bpd, Axt, Fl); break;
                case "Shinozuka3": efw = EFWFormulas.Shinozuka3(Bpd, Axt, Sl); break;
                case "Shepard_Warsof": efw = EFWFormulas.Shepard_Warsof(Ac, Bpd); break;
                case "Richards_Berkowitz": efw = EFWFormulas.Richards_Berkowitz(Ac, Bpd); break;
                default: efw = EFWFormulas.JSUM(Ac, Bpd, Fl); break;
            }
            Near(expected, efw);
        }

        [Fact]
        public void FetalWeightIsNotANumberOutsideTheFitOrWithAMissingMeasure()
        {
            // An AC of 0 gives NaN instead of a weight, just as an AC of 40 does for Merz2 and a
            // TTD of 13 does for Hansmann1.
            Assert.True(float.IsNaN(EFWFormulas.Hadlock2(0, Fl)));
            Assert.True(float.IsNaN(EFWFormulas.Merz2(40, Bpd)));
            Assert.True(float.IsNaN(EFWFormulas.Hansmann1(Bpd, 13)));
        }

        [Fact]
        public void TeichholzCubeAndLeftVentricleMass()
        {
            // LVIDd 5 cm: 7 * 125 / 7.4 mL; cube 125 mL.
            Near(118.24324, CardiacFormulas.EDV_Teichholz(5f));
            // The cube form is LVIDd cubed, so 5 cm gives 125.
            Near(125.0, CardiacFormulas.EDV_Cube(5f));
            // A zero diameter gives NaN rather than 0, so a missing measure is not reported as an
            // empty ventricle.
            Assert.True(float.IsNaN(CardiacFormulas.ESV_Teichholz(0f)));
            // IVSd 1, LVIDd 5, LVPWd 1 cm: Devereux 1.04 * (7^3 - 5^3) - 13.6 = 213.12 g, ASE 0.8 * 226.72 + 0.6 = 181.976 g,
            // both given by the formulas in thousands.
            Near(0.21312, CardiacFormulas.LVdMass(1f, 5f, 1f));
            // The ASE result differs from the Devereux result for the same three walls, which
            // shows the two methods are separate formulas.
            Near(0.181976, CardiacFormulas.LVdMass_ASE(1f, 5f, 1f));
        }
    }
}
