/*
 * Patient gender. NotSelected is first, so the enum's default value means no choice.
 */
namespace Alsaren.Modules.ExamInfoModule
{
    public enum GenderType{
        NotSelected,
        Male,
        Female
    }
}
