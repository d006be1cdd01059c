/*
 * Provides the probe application configuration through two calls, Get and GetNew.
 */
namespace Alsaren.Models.Base.ProbeAndApplications
{
	public interface IProbeApplicationConfigurationProvider
	{
		ProbeApplicationConfiguration Get();
		ProbeApplicationConfiguration GetNew();
	}
}
