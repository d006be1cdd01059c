/*
 * Removal policies numbered from 1: NoRemoval is 1, OrderlyRemoval 2 and SurpriseRemoval 3.
 */
namespace Alsaren.Services.StorageVolumeService.Devices
{
	internal enum REMOVAL_POLICY
	{
		NoRemoval = 1,
		OrderlyRemoval,
		SurpriseRemoval
	}
}
