namespace Alsaren.vCloud.Protocol.Infrastructures
{
    /// <summary>
    /// Numbering starts at 1, so default(LoginSource) is 0 and names no member.
    /// </summary>
    public enum LoginSource
    {
        PersonalComputer = 1,
        MobileDevice = 2,
        WebBrowser = 3,
        UltrasoundMachine = 4,
        Agent = 5,
        // The Windows client's names for the PC source.
        PC = PersonalComputer,
        Manual = PersonalComputer,
    }
}
