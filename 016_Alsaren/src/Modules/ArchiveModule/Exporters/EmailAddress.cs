namespace Alsaren.Modules.ArchiveModule.Exporters
{
    /// <summary>
    /// A mail address and how often images were sent to it. ToString gives "address count", the
    /// form the saved address list keeps between braces.
    /// </summary>
    public class EmailAddress
    {
        public EmailAddress(string userName)
        {
            UserName = userName;
        }

        public string UserName { get; private set; }

        public string DisplayName
        {
            get { return UserName; }
        }

        public int UsedNumber { get; set; }

        public override string ToString()
        {
            return UserName + " " + UsedNumber;
        }
    }
}
