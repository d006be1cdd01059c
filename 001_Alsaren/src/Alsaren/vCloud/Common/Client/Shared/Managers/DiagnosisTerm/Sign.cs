using System.Collections.Generic;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.DiagnosisTerm
{
    /// <summary>
    /// The editable signs of Sign.json, e.g. {"Signs":["+","-"]}.
    /// </summary>
    public class Sign
    {
        public List<string> Signs { get; set; } = new List<string>();
    }
}
