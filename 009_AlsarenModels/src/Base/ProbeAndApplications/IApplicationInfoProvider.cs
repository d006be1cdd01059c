/*
 * Looks up an ApplicationInfo from an application id string.
 */
namespace Alsaren.Models.Base.ProbeAndApplications
{
	public interface IApplicationInfoProvider
	{
		ApplicationInfo GetCurrentApplication(string applicationId);
	}
}
