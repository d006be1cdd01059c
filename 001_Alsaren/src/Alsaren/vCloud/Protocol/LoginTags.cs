/*
 * Builds, once, the MessageTag objects that login, logoff, connection notification and
 * registration messages are tagged with, and keeps them in static properties that only
 * InitializeTags may set. Each is a LoginTag whose number and name come from one LoginTagId member
 * and whose TransferType declares what the tagged element holds: Dictionary for whole requests and
 * replies, Integer for statuses, sources and types, String for ids, names and the password, Bool
 * for ForceLogin alone and DateTime for CreateTime alone. Later calls to InitializeTags change
 * nothing.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol
{
    /// <summary>
    /// Holds one shared MessageTag per login, logoff and registration field and message; the id comes from LoginTagId.
    /// Every property stays null until InitializeTags runs.
    /// </summary>
    internal class LoginTags
    {
        /// <summary>
        /// Set only after the last assignment, so a later call skips the whole block and every
        /// property keeps the object first given to it.
        /// </summary>
        private static bool _initialized = false;

        /// <summary>
        /// Typed as MessageTag though each holds a LoginTag; the private setter leaves
        /// InitializeTags as the only writer.
        /// </summary>
        public static MessageTag Login { get; private set; }
        public static MessageTag Logoff { get; private set; }
        public static MessageTag LoginSource { get; private set; }
        public static MessageTag LoginType { get; private set; }
        public static MessageTag LoginResult { get; private set; }
        public static MessageTag LogoffResult { get; private set; }
        public static MessageTag LoginStatus { get; private set; }
        public static MessageTag LogoffStatus { get; private set; }
        public static MessageTag ForceLogin { get; private set; }
        public static MessageTag AccountId { get; private set; }
        public static MessageTag AccountSessionId { get; private set; }
        public static MessageTag UserName { get; private set; }
        public static MessageTag UserPassword { get; private set; }
        public static MessageTag Hartrate { get; private set; }
        public static MessageTag ConnectionReplacedNotification { get; private set; }
        public static MessageTag ConnectionDroppedNotification { get; private set; }
        public static MessageTag NewRegistInfo { get; private set; }
        public static MessageTag RegistInfo { get; private set; }
        /// <summary>
        /// CreateTime, LastName and FirstName are separate objects from the LorvizoTags properties
        /// of the same names, built from LoginTagId instead of LorvizoTagId.
        /// </summary>
        public static MessageTag CreateTime { get; private set; }
        public static MessageTag LastName { get; private set; }
        public static MessageTag FirstName { get; private set; }
        public static MessageTag Phone { get; private set; }
        public static MessageTag CertificationId { get; private set; }
        public static MessageTag NewRegistInfoResult { get; private set; }
        public static MessageTag RegistStatus { get; private set; }
        public static MessageTag AuthenticateAccount { get; private set; }
        public static MessageTag AuthenticateAccountResult { get; private set; }
        public static MessageTag Email { get; private set; }
        public static MessageTag VisitorLoginRequest { get; private set; }
        public static MessageTag VisitorLogoffRequest { get; private set; }

        /// <summary>
        /// To add a tag, add its LoginTagId member, a property above and an assignment inside the
        /// guarded block; a property left out of the block stays null.
        /// </summary>
        internal static void InitializeTags()
        {
            // Because the guard skips rebuilding, a message tagged earlier still refers to the
            // same object that the property returns now.
            if (!_initialized)
            {
                // Worked through, this line hands MessageTag the number (int)LoginTagId.Login, the
                // name "Login" and TransferType.Dictionary.
                Login = new LoginTag(LoginTagId.Login, TransferType.Dictionary);
                Logoff = new LoginTag(LoginTagId.Logoff, TransferType.Dictionary);
                LoginSource = new LoginTag(LoginTagId.LoginSource, TransferType.Integer);
                LoginType = new LoginTag(LoginTagId.LoginType, TransferType.Integer);
                LoginResult = new LoginTag(LoginTagId.LoginResult, TransferType.Dictionary);
                LogoffResult = new LoginTag(LoginTagId.LogoffResult, TransferType.Dictionary);
                LoginStatus = new LoginTag(LoginTagId.LoginStatus, TransferType.Integer);
                LogoffStatus = new LoginTag(LoginTagId.LogoffStatus, TransferType.Integer);
                ForceLogin = new LoginTag(LoginTagId.ForceLogin, TransferType.Bool);
                AccountId = new LoginTag(LoginTagId.AccountId, TransferType.String);
                AccountSessionId = new LoginTag(LoginTagId.AccountSessionId, TransferType.String);
                UserName = new LoginTag(LoginTagId.UserName, TransferType.String);
                UserPassword = new LoginTag(LoginTagId.UserPassword, TransferType.String);
                Hartrate = new LoginTag(LoginTagId.Hartrate, TransferType.Dictionary);
                ConnectionReplacedNotification = new LoginTag(LoginTagId.ConnectionReplacedNotification, TransferType.Dictionary);
                ConnectionDroppedNotification = new LoginTag(LoginTagId.ConnectionDroppedNotification, TransferType.Dictionary);
                NewRegistInfo = new LoginTag(LoginTagId.NewRegistInfo, TransferType.Dictionary);
                RegistInfo = new LoginTag(LoginTagId.RegistInfo, TransferType.Dictionary);
                CreateTime = new LoginTag(LoginTagId.CreateTime, TransferType.DateTime);
                LastName = new LoginTag(LoginTagId.LastName, TransferType.String);
                FirstName = new LoginTag(LoginTagId.FirstName, TransferType.String);
                Phone = new LoginTag(LoginTagId.Phone, TransferType.String);
                CertificationId = new LoginTag(LoginTagId.CertificationId, TransferType.String);
                NewRegistInfoResult = new LoginTag(LoginTagId.NewRegistInfoResult, TransferType.Dictionary);
                RegistStatus = new LoginTag(LoginTagId.RegistStatus, TransferType.Integer);
                AuthenticateAccount = new LoginTag(LoginTagId.AuthenticateAccount, TransferType.Dictionary);
                AuthenticateAccountResult = new LoginTag(LoginTagId.AuthenticateAccountResult, TransferType.Dictionary);
                Email = new LoginTag(LoginTagId.Email, TransferType.String);
                VisitorLoginRequest = new LoginTag(LoginTagId.VisitorLoginRequest, TransferType.Dictionary);
                VisitorLogoffRequest = new LoginTag(LoginTagId.VisitorLogoffRequest, TransferType.Dictionary);

                // Set after every assignment, so if a constructor throws midway the flag stays
                // false and the next call reassigns all tags from the start.
                _initialized = true;
            }
        }
    }

    /// <summary>
    /// Derives a MessageTag's number and name from one LoginTagId member, so the two cannot be
    /// given apart.
    /// </summary>
    internal class LoginTag : MessageTag
    {
        /// <summary>
        /// The name is the enum member's ToString, so renaming a LoginTagId member changes the tag
        /// name even when its number stays the same.
        /// </summary>
        public LoginTag(LoginTagId id, TransferType type) :
            base((int)id, id.ToString(), type)
        {
        }
    }
}
