/*
 * Maps product enum values to display names and back, failing loudly on any miss. The static
 * constructor creates both dictionaries and then fills them once through InitializeProductNames,
 * before any public method can run. Only the enum-to-name table is written by hand. The
 * name-to-enum table is derived by inverting it, so every name in one table has an entry in the
 * other. Both public lookups throw NotSupportedException when the key is missing instead of
 * returning a default, so callers must pass only values listed here.
 */
using System;
using System.Collections.Generic;

namespace Alsaren.Services.SystemServices.Licensing
{
    public class ProductNames
    {
        /// <summary>
        /// Enum-to-name table; its keys are exactly the products GetProductDesc accepts.
        /// </summary>
        private static Dictionary<ProductEnum, string> _productNameMap;
        /// <summary>
        /// Name-to-enum table, filled only by inverting _productNameMap. It uses the default string
        /// comparer, so lookups are ordinal and case-sensitive.
        /// </summary>
        private static Dictionary<string, ProductEnum> _productIdMap;

        /// <summary>
        /// Both dictionaries must exist before InitializeProductNames runs, because it writes into
        /// them without checking for null.
        /// </summary>
        static ProductNames()
        {
            _productNameMap = new Dictionary<ProductEnum, string>();
            _productIdMap = new Dictionary<string, ProductEnum>();

            InitializeProductNames();
        }

        /// <summary>
        /// Succeeds only for keys written in InitializeProductNames. ProductEnum.Undefined, which
        /// ProductEnumAssist.Decode returns for unknown input, is not one of those keys.
        /// </summary>
        public static string GetProductDesc(ProductEnum product)
        {
            string productName = null;
            if (!_productNameMap.TryGetValue(product, out productName))
            {
                // The message shows both the enum text and its value cast to int, so an unnamed
                // numeric value is still identifiable in logs.
                throw new NotSupportedException(
                    string.Format("Product: {0}<{1}> not support!", product, (int)product));
            }

            return productName;
        }

        /// <summary>
        /// Matches the stored display name exactly, which is not always the enum member name. For
        /// example, "ULTIMUS9" returns Ultimus9 while "Ultimus9" throws, and "Demo" returns PAD
        /// while "PAD" throws. A null argument makes TryGetValue throw ArgumentNullException before
        /// the NotSupportedException path is reached.
        /// </summary>
        public static ProductEnum GetProductId(string productDesc)
        {
            ProductEnum productId;

            if (!_productIdMap.TryGetValue(productDesc, out productId))
            {
                throw new NotSupportedException(
                    string.Format("Product: {0} not support!", productDesc));
            }

            return productId;
        }

        /// <summary>
        /// Indexer assignment overwrites an existing key instead of throwing as Add would, so a
        /// repeated enum key keeps the last name written and never breaks the static constructor.
        /// </summary>
        private static void InitializeProductNames()
        {
            // Clearing first means a second call rebuilds the table from scratch rather than
            // mixing in old entries; at present the static constructor is the only caller.
            _productNameMap.Clear();

            // In this block the stored text is the enum member name as written. Adding a product
            // means adding a line here; nothing else fills either table.
            _productNameMap[ProductEnum.G80]        = "G80";
            _productNameMap[ProductEnum.M80]        = "M80";
            _productNameMap[ProductEnum.G60]        = "G60";
            _productNameMap[ProductEnum.G50]        = "G50";
            _productNameMap[ProductEnum.M50]        = "M50";
            _productNameMap[ProductEnum.E30]        = "E30";
            _productNameMap[ProductEnum.V80]        = "V80";
            _productNameMap[ProductEnum.V70]        = "V70";
            _productNameMap[ProductEnum.V60]        = "V60";
            _productNameMap[ProductEnum.X7]         = "X7";
            _productNameMap[ProductEnum.X6]         = "X6";
            _productNameMap[ProductEnum.X5]         = "X5";
            _productNameMap[ProductEnum.ALSAREN8]     = "ALSAREN8";
            _productNameMap[ProductEnum.ALSAREN6]     = "ALSAREN6";
            _productNameMap[ProductEnum.ALSAREN5]     = "ALSAREN5";
            _productNameMap[ProductEnum.E20]        = "E20";
            _productNameMap[ProductEnum.E10]        = "E10";
            _productNameMap[ProductEnum.X3]         = "X3";
            _productNameMap[ProductEnum.X2]         = "X2";
            _productNameMap[ProductEnum.X1]         = "X1";

            // Vet variants follow the same rule, so GetProductId needs the "Vet" suffix in the
            // same case, for example "E30Vet".
            _productNameMap[ProductEnum.E30Vet]     = "E30Vet";
            _productNameMap[ProductEnum.E20Vet]     = "E20Vet";
            _productNameMap[ProductEnum.E10Vet]     = "E10Vet";
            _productNameMap[ProductEnum.ALSAREN6Vet]  = "ALSAREN6Vet";
            _productNameMap[ProductEnum.ALSAREN5Vet]  = "ALSAREN5Vet";
            _productNameMap[ProductEnum.X7Elite]    = "X7Elite";
            _productNameMap[ProductEnum.X5Elite]    = "X5Elite";
            // The order of lines does not affect GetProductDesc, because each line writes its own
            // key.
            _productNameMap[ProductEnum.C95]        = "C95";
            _productNameMap[ProductEnum.G95]        = "G95";
            _productNameMap[ProductEnum.M95]        = "M95";
            _productNameMap[ProductEnum.G86]        = "G86";
            _productNameMap[ProductEnum.M86]        = "M86";
            _productNameMap[ProductEnum.G65]        = "G65";
            _productNameMap[ProductEnum.V65]        = "V65";
            _productNameMap[ProductEnum.G55]        = "G55";
            _productNameMap[ProductEnum.X65]        = "X65";
            _productNameMap[ProductEnum.M55]        = "M55";
            _productNameMap[ProductEnum.E35]        = "E35";
            _productNameMap[ProductEnum.X55]        = "X55";
            _productNameMap[ProductEnum.C90]        = "C90";
            _productNameMap[ProductEnum.G90]        = "G90";
            _productNameMap[ProductEnum.M90]        = "M90";
            _productNameMap[ProductEnum.X35]        = "X35";
            _productNameMap[ProductEnum.X33]        = "X33";
            _productNameMap[ProductEnum.E25]        = "E25";
            _productNameMap[ProductEnum.E23]        = "E23";
            _productNameMap[ProductEnum.E28]        = "E28";
            _productNameMap[ProductEnum.X9]         = "X9";
            _productNameMap[ProductEnum.X8]         = "X8";
            _productNameMap[ProductEnum.X15]        = "X15";
            _productNameMap[ProductEnum.X13]        = "X13";
            _productNameMap[ProductEnum.X18]        = "X18";
            // Whole-string matching keeps ALSAREN10 and ALSAREN1 apart: "ALSAREN1" never returns
            // ALSAREN10.
            _productNameMap[ProductEnum.ALSAREN10]    = "ALSAREN10";
            _productNameMap[ProductEnum.ALSAREN9]     = "ALSAREN9";
            _productNameMap[ProductEnum.ALSAREN6EXP]  = "ALSAREN6EXP";
            _productNameMap[ProductEnum.ALSAREN6PRO]  = "ALSAREN6PRO";
            _productNameMap[ProductEnum.ALSAREN7]     = "ALSAREN7";
            _productNameMap[ProductEnum.ALSAREN5EXP]  = "ALSAREN5EXP";
            _productNameMap[ProductEnum.ALSAREN5PRO]  = "ALSAREN5PRO";
            _productNameMap[ProductEnum.ALSAREN3EXP]  = "ALSAREN3EXP";
            _productNameMap[ProductEnum.ALSAREN3]     = "ALSAREN3";
            _productNameMap[ProductEnum.ALSAREN2]     = "ALSAREN2";
            _productNameMap[ProductEnum.ALSAREN1]     = "ALSAREN1";
            // Names may differ by one trailing digit (X25, X23, X28); each is a separate exact
            // key.
            _productNameMap[ProductEnum.X25]        = "X25";
            _productNameMap[ProductEnum.X23]        = "X23";
            _productNameMap[ProductEnum.X28]        = "X28";
            _productNameMap[ProductEnum.ALSAREN3PRO]  = "ALSAREN3PRO";
            _productNameMap[ProductEnum.ALSAREN3Vet]  = "ALSAREN3Vet";
            _productNameMap[ProductEnum.G50Vet]     = "G50Vet";
            _productNameMap[ProductEnum.X1Vet]      = "X1Vet";
            _productNameMap[ProductEnum.X2Vet]      = "X2Vet";
            _productNameMap[ProductEnum.X3Vet]      = "X3Vet";
            _productNameMap[ProductEnum.X5Vet]      = "X5Vet";
            _productNameMap[ProductEnum.V75]        = "V75";
            _productNameMap[ProductEnum.M55Vet]     = "M55Vet";
            _productNameMap[ProductEnum.G55Vet]     = "G55Vet";
            _productNameMap[ProductEnum.E35Vet]     = "E35Vet";
            _productNameMap[ProductEnum.X35Vet]     = "X35Vet";
            _productNameMap[ProductEnum.V70Vet]     = "V70Vet";
            // D-prefixed Vet names are stored as written; "d700vet" would not match D700Vet in
            // GetProductId.
            _productNameMap[ProductEnum.D700Vet]    = "D700Vet";
            _productNameMap[ProductEnum.D500Vet]    = "D500Vet";
            _productNameMap[ProductEnum.D300Vet]    = "D300Vet";
            _productNameMap[ProductEnum.D100Vet]    = "D100Vet";
            _productNameMap[ProductEnum.D6Vet]      = "D6Vet";
            _productNameMap[ProductEnum.D5Vet]      = "D5Vet";
            _productNameMap[ProductEnum.D3Vet]      = "D3Vet";
            _productNameMap[ProductEnum.D2Vet]      = "D2Vet";
            _productNameMap[ProductEnum.D550Vet]    = "D550Vet";
            _productNameMap[ProductEnum.D8Vet]      = "D8Vet";
            _productNameMap[ProductEnum.D800Vet]    = "D800Vet";
            _productNameMap[ProductEnum.D350Vet]    = "D350Vet";
            _productNameMap[ProductEnum.D100PVet]   = "D100PVet";
            _productNameMap[ProductEnum.D860Vet]    = "D860Vet";
            _productNameMap[ProductEnum.D750Vet]    = "D750Vet";
            _productNameMap[ProductEnum.D650Vet]    = "D650Vet";
            _productNameMap[ProductEnum.D760Vet]    = "D760Vet";
            _productNameMap[ProductEnum.D200Vet]    = "D200Vet";

            // Vet variants of models listed above are separate keys, so G65 and G65Vet resolve
            // independently.
            _productNameMap[ProductEnum.G65Vet]     = "G65Vet";
            _productNameMap[ProductEnum.G80Vet]     = "G80Vet";
            _productNameMap[ProductEnum.M86Vet]     = "M86Vet";
            _productNameMap[ProductEnum.G86Vet]     = "G86Vet";

            // The A-series suffixes are lowercase ("A6e", "A6p"), unlike the uppercase E/P
            // suffixes further down, so GetProductId("A6E") throws.
            _productNameMap[ProductEnum.A6]         = "A6";
            _productNameMap[ProductEnum.A6e]        = "A6e";
            _productNameMap[ProductEnum.A6p]        = "A6p";
            _productNameMap[ProductEnum.A5]         = "A5";
            _productNameMap[ProductEnum.A5e]        = "A5e";
            _productNameMap[ProductEnum.A5p]        = "A5p";
            _productNameMap[ProductEnum.A3]         = "A3";
            _productNameMap[ProductEnum.A3p]        = "A3p";
            _productNameMap[ProductEnum.A2]         = "A2";
            _productNameMap[ProductEnum.A2p]        = "A2p";
            _productNameMap[ProductEnum.A1]         = "A1";
            _productNameMap[ProductEnum.A1p]        = "A1p";
            // Stored as written, in mixed case.
            _productNameMap[ProductEnum.EmbedLinux] = "EmbedLinux";

            // The uppercase E and P suffixes here must be matched in the same case by
            // GetProductId.
            _productNameMap[ProductEnum.G86P]       = "G86P";
            _productNameMap[ProductEnum.G86E]       = "G86E";
            _productNameMap[ProductEnum.M86P]       = "M86P";
            _productNameMap[ProductEnum.M86E]       = "M86E";
            _productNameMap[ProductEnum.V75P]       = "V75P";
            _productNameMap[ProductEnum.V75E]       = "V75E";
            _productNameMap[ProductEnum.G65P]       = "G65P";
            _productNameMap[ProductEnum.G65E]       = "G65E";
            _productNameMap[ProductEnum.G55P]       = "G55P";
            _productNameMap[ProductEnum.G55E]       = "G55E";
            _productNameMap[ProductEnum.M55P]       = "M55P";
            _productNameMap[ProductEnum.M55E]       = "M55E";
            _productNameMap[ProductEnum.E35P]       = "E35P";
            _productNameMap[ProductEnum.E35E]       = "E35E";
            _productNameMap[ProductEnum.E10P]       = "E10P";
            _productNameMap[ProductEnum.E10E]       = "E10E";
            _productNameMap[ProductEnum.X1P]        = "X1P";
            _productNameMap[ProductEnum.X1E]        = "X1E";
            _productNameMap[ProductEnum.X2P]        = "X2P";
            _productNameMap[ProductEnum.X2E]        = "X2E";

            // The D suffix adds a third variant beside E and P for these models.
            _productNameMap[ProductEnum.G65D]       = "G65D";
            _productNameMap[ProductEnum.V65E]       = "V65E";
            _productNameMap[ProductEnum.V65P]       = "V65P";
            _productNameMap[ProductEnum.V65D]       = "V65D";
            _productNameMap[ProductEnum.V75D]       = "V75D";

            // The X8 and X9 variants each take one of three suffixes, and each is a separate exact
            // key.
            _productNameMap[ProductEnum.X8E]        = "X8E";
            _productNameMap[ProductEnum.X8P]        = "X8P";
            _productNameMap[ProductEnum.X8D]        = "X8D";
            _productNameMap[ProductEnum.X9E]        = "X9E";
            _productNameMap[ProductEnum.X9P]        = "X9P";
            _productNameMap[ProductEnum.X9D]        = "X9D";

            // EXP/PRO and E/P suffix styles both appear for ALSAREN models; each name is stored
            // exactly as written.
            _productNameMap[ProductEnum.ALSAREN8EXP]  = "ALSAREN8EXP";
            _productNameMap[ProductEnum.ALSAREN8PRO]  = "ALSAREN8PRO";
            _productNameMap[ProductEnum.ALSAREN9E]    = "ALSAREN9E";
            _productNameMap[ProductEnum.ALSAREN9P]    = "ALSAREN9P";
            _productNameMap[ProductEnum.ALSAREN10E]   = "ALSAREN10E";
            _productNameMap[ProductEnum.ALSAREN10P]   = "ALSAREN10P";
            _productNameMap[ProductEnum.M90E]       = "M90E";
            _productNameMap[ProductEnum.G90E]       = "G90E";

            // "S1" returns S1 only; S1P needs its own exact name.
            _productNameMap[ProductEnum.S1]         = "S1";
            _productNameMap[ProductEnum.S1P]        = "S1P";
            _productNameMap[ProductEnum.S2]         = "S2";
            _productNameMap[ProductEnum.S2P]        = "S2P";
            _productNameMap[ProductEnum.S3]         = "S3";
            _productNameMap[ProductEnum.S3P]        = "S3P";

            // Three-digit S names; exact matching keeps "S300" from resolving to S310 or any
            // neighbour.
            _productNameMap[ProductEnum.S300]       = "S300";
            _productNameMap[ProductEnum.S310]       = "S310";
            _productNameMap[ProductEnum.S320]       = "S320";
            _productNameMap[ProductEnum.S330]       = "S330";
            _productNameMap[ProductEnum.S350]       = "S350";
            _productNameMap[ProductEnum.S360]       = "S360";
            _productNameMap[ProductEnum.S370]       = "S370";
            _productNameMap[ProductEnum.S380]       = "S380";
            _productNameMap[ProductEnum.S500]       = "S500";
            _productNameMap[ProductEnum.S510]       = "S510";
            _productNameMap[ProductEnum.S520]       = "S520";
            _productNameMap[ProductEnum.S530]       = "S530";
            _productNameMap[ProductEnum.S550]       = "S550";
            _productNameMap[ProductEnum.S560]       = "S560";
            _productNameMap[ProductEnum.S570]       = "S570";
            _productNameMap[ProductEnum.S580]       = "S580";
            _productNameMap[ProductEnum.S600]       = "S600";
            _productNameMap[ProductEnum.S610]       = "S610";
            _productNameMap[ProductEnum.S620]       = "S620";
            _productNameMap[ProductEnum.S630]       = "S630";
            _productNameMap[ProductEnum.S650]       = "S650";
            _productNameMap[ProductEnum.S660]       = "S660";
            _productNameMap[ProductEnum.S680]       = "S680";

            // Same stored-as-written rule; the alignment spacing here is cosmetic.
            _productNameMap[ProductEnum.S700] = "S700";
            _productNameMap[ProductEnum.S710] = "S710";
            _productNameMap[ProductEnum.S720] = "S720";
            _productNameMap[ProductEnum.S730] = "S730";
            _productNameMap[ProductEnum.S750] = "S750";
            _productNameMap[ProductEnum.S760] = "S760";
            _productNameMap[ProductEnum.S780] = "S780";

            // R-series names mirror the S-series numbers but are distinct keys, so "R300" and
            // "S300" resolve to different products.
            _productNameMap[ProductEnum.R300] = "R300";
            _productNameMap[ProductEnum.R310] = "R310";
            _productNameMap[ProductEnum.R320] = "R320";
            _productNameMap[ProductEnum.R330] = "R330";
            _productNameMap[ProductEnum.R350] = "R350";
            _productNameMap[ProductEnum.R360] = "R360";
            _productNameMap[ProductEnum.R370] = "R370";
            _productNameMap[ProductEnum.R380] = "R380";
            _productNameMap[ProductEnum.R500] = "R500";
            _productNameMap[ProductEnum.R510] = "R510";
            _productNameMap[ProductEnum.R520] = "R520";
            _productNameMap[ProductEnum.R530] = "R530";
            _productNameMap[ProductEnum.R550] = "R550";
            _productNameMap[ProductEnum.R560] = "R560";
            _productNameMap[ProductEnum.R570] = "R570";
            _productNameMap[ProductEnum.R580] = "R580";
            _productNameMap[ProductEnum.R600] = "R600";
            _productNameMap[ProductEnum.R610] = "R610";
            _productNameMap[ProductEnum.R620] = "R620";
            _productNameMap[ProductEnum.R630] = "R630";
            _productNameMap[ProductEnum.R650] = "R650";
            _productNameMap[ProductEnum.R660] = "R660";
            _productNameMap[ProductEnum.R680] = "R680";

            // Same pattern continued for the higher R numbers.
            _productNameMap[ProductEnum.R700] = "R700";
            _productNameMap[ProductEnum.R710] = "R710";
            _productNameMap[ProductEnum.R720] = "R720";
            _productNameMap[ProductEnum.R730] = "R730";
            _productNameMap[ProductEnum.R750] = "R750";
            _productNameMap[ProductEnum.R760] = "R760";
            _productNameMap[ProductEnum.R780] = "R780";

            // These keys are distinct from PAD, so GetProductId("PAD_32") returns PAD_32, not PAD.
            _productNameMap[ProductEnum.PAD_32]     = "PAD_32";
            _productNameMap[ProductEnum.PAD_64]     = "PAD_64";

            // Stored as written, including the mixed case of "LowCost".
            _productNameMap[ProductEnum.HH]         = "HH";
            _productNameMap[ProductEnum.LowCost]    = "LowCost";
            _productNameMap[ProductEnum.ELowCost]   = "ELowCost";

            _productNameMap[ProductEnum.TOONA]      = "TOONA";

            // Vet variants of the R-series; "R300" and "R300Vet" are separate entries.
            _productNameMap[ProductEnum.R300Vet]    = "R300Vet";
            _productNameMap[ProductEnum.R310Vet]    = "R310Vet";
            _productNameMap[ProductEnum.R320Vet]    = "R320Vet";
            _productNameMap[ProductEnum.R330Vet]    = "R330Vet";
            _productNameMap[ProductEnum.R350Vet]    = "R350Vet";
            _productNameMap[ProductEnum.R360Vet]    = "R360Vet";
            _productNameMap[ProductEnum.R370Vet]    = "R370Vet";
            _productNameMap[ProductEnum.R380Vet]    = "R380Vet";
            _productNameMap[ProductEnum.R500Vet]    = "R500Vet";
            _productNameMap[ProductEnum.R510Vet]    = "R510Vet";
            _productNameMap[ProductEnum.R520Vet]    = "R520Vet";
            _productNameMap[ProductEnum.R530Vet]    = "R530Vet";
            _productNameMap[ProductEnum.R550Vet]    = "R550Vet";
            _productNameMap[ProductEnum.R560Vet]    = "R560Vet";
            _productNameMap[ProductEnum.R570Vet]    = "R570Vet";
            _productNameMap[ProductEnum.R580Vet]    = "R580Vet";

            // Exact matching means "Q3" returns Q3, never Q3E or Q3S.
            _productNameMap[ProductEnum.Q3E] = "Q3E";
            _productNameMap[ProductEnum.Q3] = "Q3";
            _productNameMap[ProductEnum.Q3S] = "Q3S";
            _productNameMap[ProductEnum.Q5E] = "Q5E";
            _productNameMap[ProductEnum.Q5] = "Q5";
            _productNameMap[ProductEnum.Q5S] = "Q5S";
            _productNameMap[ProductEnum.Q7E] = "Q7E";
            _productNameMap[ProductEnum.Q7] = "Q7";
            _productNameMap[ProductEnum.Q7S] = "Q7S";
            // The Ultimus members are stored in uppercase ("ULTIMUS9"), so
            // GetProductDesc(Ultimus9) returns "ULTIMUS9", and passing the member name as written
            // to GetProductId throws.
            _productNameMap[ProductEnum.Ultimus9] = "ULTIMUS9";
            _productNameMap[ProductEnum.Ultimus9P] = "ULTIMUS9P";
            _productNameMap[ProductEnum.Ultimus9E] = "ULTIMUS9E";
            _productNameMap[ProductEnum.Ultimus8] = "ULTIMUS8";
            _productNameMap[ProductEnum.Ultimus8P] = "ULTIMUS8P";
            _productNameMap[ProductEnum.Ultimus8E] = "ULTIMUS8E";
            _productNameMap[ProductEnum.Ultimus7] = "ULTIMUS7";
            _productNameMap[ProductEnum.Ultimus7P] = "ULTIMUS7P";
            _productNameMap[ProductEnum.Ultimus7E] = "ULTIMUS7E";
            _productNameMap[ProductEnum.Ultimus6] = "ULTIMUS6";
            _productNameMap[ProductEnum.Ultimus6P] = "ULTIMUS6P";
            _productNameMap[ProductEnum.Ultimus6E] = "ULTIMUS6E";
            _productNameMap[ProductEnum.Ultimus5] = "ULTIMUS5";
            _productNameMap[ProductEnum.Ultimus5P] = "ULTIMUS5P";
            _productNameMap[ProductEnum.Ultimus5E] = "ULTIMUS5E";
            // Kylin keeps its mixed case, unlike the uppercase Ultimus names around it, so it is
            // looked up as "Kylin".
            _productNameMap[ProductEnum.Kylin] = "Kylin";
            _productNameMap[ProductEnum.Ultimus100] = "ULTIMUS100";

            // The P names are separate from the Q names above: "P3" and "Q3" resolve to different
            // products.
            _productNameMap[ProductEnum.P3E] = "P3E";
            _productNameMap[ProductEnum.P3] = "P3";
            _productNameMap[ProductEnum.P5E] = "P5E";
            _productNameMap[ProductEnum.P5] = "P5";
            _productNameMap[ProductEnum.P7E] = "P7E";
            _productNameMap[ProductEnum.P7] = "P7";

            // Whole-string matching keeps "Qubiq9E" from resolving to Qubiq9Elite.
            _productNameMap[ProductEnum.Qubiq9Elite] = "Qubiq9Elite";
            _productNameMap[ProductEnum.Qubiq9Super] = "Qubiq9Super";
            _productNameMap[ProductEnum.Qubiq9] = "Qubiq9";
            _productNameMap[ProductEnum.Qubiq9E] = "Qubiq9E";
            _productNameMap[ProductEnum.Qubiq9S] = "Qubiq9S";
            _productNameMap[ProductEnum.Qubiq9P] = "Qubiq9P";
            _productNameMap[ProductEnum.Qubiq9A] = "Qubiq9A";
            _productNameMap[ProductEnum.Qubiq9I] = "Qubiq9I";
            _productNameMap[ProductEnum.Qubiq9N] = "Qubiq9N";
            _productNameMap[ProductEnum.D10Vet] = "D10Vet";
            // This member is already spelled in uppercase, so its stored text equals the member
            // name.
            _productNameMap[ProductEnum.ULTIMUS9V] = "ULTIMUS9V";
            _productNameMap[ProductEnum.D70Vet] = "D70Vet";
            _productNameMap[ProductEnum.D80Vet] = "D80Vet";
            _productNameMap[ProductEnum.D90Vet] = "D90Vet";
            // Stored as written; "D10LABPro" and "D10Vet" are unrelated keys.
            _productNameMap[ProductEnum.D10LABPro] = "D10LABPro";
            _productNameMap[ProductEnum.D1Vet] = "D1Vet";
            _productNameMap[ProductEnum.D600Vet] = "D600Vet";
            _productNameMap[ProductEnum.ViVet70] = "ViVet70";
            _productNameMap[ProductEnum.ViVet80] = "ViVet80";

            _productNameMap[ProductEnum.G55IQ] = "G55IQ";
            // This is the one entry whose text is not the member name in any case:
            // GetProductDesc(PAD) returns "Demo", and only GetProductId("Demo") returns PAD.
            _productNameMap[ProductEnum.PAD] = "Demo";

            // Cleared before inverting so that names from an earlier run cannot linger.
            _productIdMap.Clear();

            // Inverting the finished name table keeps the two tables in step. If two products ever
            // shared a name, this table would keep whichever key the loop meets last.
            foreach (var item in _productNameMap)
            {
                // The indexer is used instead of Add so a duplicate name cannot throw here. A
                // throw here would escape the static constructor and make every later use of the
                // class fail with TypeInitializationException.
                _productIdMap[item.Value] = item.Key;
            }
        }
    }
}
