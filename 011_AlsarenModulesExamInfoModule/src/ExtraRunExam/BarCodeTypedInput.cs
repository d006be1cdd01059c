using System.Text;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;

namespace Alsaren.Modules.ExamInfoModule.ExtraRunExam
{
    /// <summary>
    /// Written for the bar code reader, a keyboard that types the code it scans and then Enter: the
    /// text typed outside a text field gathers here, and while the reader is on (the system setting
    /// UseBarCodeReader) each line typed is a code for the running exam's extra input
    /// (IExtraRunningExam.InputHandler).
    /// </summary>
    public class BarCodeTypedInput
    {
        private readonly StringBuilder _typed = new StringBuilder();

        public void Type(string text)
        {
            foreach (var c in text)
            {
                if (c != '\r' && c != '\n')
                {
                    _typed.Append(c);
                    continue;
                }
                var code = _typed.ToString();
                _typed.Clear();
                if (code.Length > 0 && ServiceManager.Instance.GetService<ISystemSettingValues>().GetParameterValue("UseBarCodeReader", false))
                {
                    ServiceManager.Instance.GetService<IExtraRunningExam>().InputHandler(code);
                }
            }
        }
    }
}
