/*
 * Declares an APM test's state: probe type, focus and supply values as settable properties, and
 * two getter-only lists, with Add methods for each.
 */
using System.Collections.Generic;
namespace Alsaren.ApmTest;

public interface IApmTestManager
{
    string ProbeType { get; set; }

    List<ApmInfo> ApmInfos { get; }

    List<ApcInput> ApcInputs { get; }

    float FocusAz { get; set; }

    double PowerSupply1 { get; set; }

    double PowerSupply2 { get; set; }

    double PowerSupplyCw { get; set; }

    double Dt { get; set; }

    void AddApmInfo(ApmInfo apmInfo);

    void AddApcInput(ApcInput apcInput);
}
