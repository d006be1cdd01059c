/*
 * Storage targets. Bluetooth and Dvd are aliases with the same values as BlueTooth and DVD.
 */
namespace Alsaren.Modules.ExamInfoModule
{
    public enum StorageMedia{
        USB,
        DVD,
        Server,
        BlueTooth,
        Email,
        // names the 016 senders use
        Bluetooth = BlueTooth, Dvd = DVD
    }
}
