/*
 * A single call that uploads the URM parameter default values.
 */
namespace Alsaren.Models.Base.Modes
{
    public interface IURM
    {
        void UploadParameterDefaultValue();
    }
}
