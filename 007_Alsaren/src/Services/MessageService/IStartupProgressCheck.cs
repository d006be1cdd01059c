/*
 * Stop and Restart calls for a startup progress check.
 */
namespace Alsaren.Services.MessageService
{
    public interface IStartupProgressCheck
    {
        void Stop();
        void Restart();
    }
}
