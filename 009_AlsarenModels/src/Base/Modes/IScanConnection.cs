/*
 * A pair of calls, CreateConnection and DestroyConnection, that opens and closes a scan
 * connection.
 */
namespace Alsaren.Models.Base.Modes
{
	public interface IScanConnection
	{
		void CreateConnection();
		void DestroyConnection();
	}
}
