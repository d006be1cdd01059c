/*
 * Immutable set of inputs for registering a new terminal: its name, password and model, its
 * country, province and city, a description, its organization's id, name and description, and a
 * SupportLive flag.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class NewTerminalInfo
    {
        public string TerminalName { get; }
        /// <summary>
        /// The password is kept here as plain text, unlike the encoded form AccountProfile stores.
        /// </summary>
        public string TerminalPassword { get; }
        public string TerminalModel { get; }
        public string CountryName { get; }
        public string ProvinceName { get; }
        public string CityName { get; }
        public string TermianlDescription { get; }
        public string OrganizationId { get; }
        public string OrganizationName { get; }
        public string OrganizationDescription { get; }

        public bool SupportLive { get; }

        /// <summary>
        /// Parameters map one to one onto properties in order, and terminalDescription is stored in
        /// TermianlDescription. Nothing is checked, so null or empty values pass through unchanged.
        /// </summary>
        public NewTerminalInfo(string terminalName, string terminalPassword, string terminalModel, string countryName, string provinceName, string cityName,
            string terminalDescription, string organizationId, string organizationName, string organizationDescription,bool supportLive)
        {
            TerminalName = terminalName;
            TerminalPassword = terminalPassword;
            TerminalModel = terminalModel;
            CountryName = countryName;
            ProvinceName = provinceName;
            CityName = cityName;
            TermianlDescription = terminalDescription;
            OrganizationId = organizationId;
            OrganizationName = organizationName;
            OrganizationDescription = organizationDescription;
            SupportLive = supportLive;
        }
    }
}
