/*
 * Produces identifiers by delegating to DicomUtility.GenerateUid; the post-initialize hook calls
 * Generate once and discards the result.
 */
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Services;
using Alsaren.Models.Dicom.Utilities;

namespace Alsaren.Modules.Dicom
{
    public class IdGeneratorService : IIdGeneratorService, IPostInitialize
    {
        public string Generate()
        {
            return DicomUtility.GenerateUid();
        }

        void IPostInitialize.PostInitialize()
        {
            Generate();
        }
    }
}
