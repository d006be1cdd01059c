/*
 * Base rule for patient fields that shares the MaxAge limit of 200 years with the age and birthday
 * rules.
 */
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.ArchiveModule{
    /// <summary>
    /// 验证患者数据的规则基类。
    /// </summary>
    public abstract class PatientValidationRuleBase : ValidationRule{
        #region Fields

        protected const int MaxAge = 200;

        #endregion
    }
}
