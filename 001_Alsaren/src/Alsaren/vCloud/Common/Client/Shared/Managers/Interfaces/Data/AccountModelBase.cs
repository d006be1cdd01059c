/*
 * Base model for locally stored account records, holding profile fields and deriving two display
 * strings from them.
 */
using System;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Attribute;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public abstract class AccountModelBase : LocalDbModelBase
    {
        public byte[] SmallAvatar { get; set; }
        public string AvatarImageToken { get; set; }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string NickName { get; set; }
        public GenderType GenderType { get; set; }
        public string Region { get; set; }
        public string Hospital { get; set; }
        public string Department { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Falls back to Name when NickName is null, empty or only whitespace. For example,
        /// NickName " " and Name "Li" gives "Li". The property is virtual, so subclasses may
        /// replace this rule.
        /// </summary>
        [CustomIgnore]
        public virtual string DisplayName
        {
            get
            {

                return String.IsNullOrWhiteSpace(NickName) ? Name : NickName;
          }
        }

        [CustomIgnore]
        public string FullName
        {
            get
            {
                // With the UI language "Chinese", the family name comes first with no space:
                // LastName "Wang" and FirstName "Fang" give "WangFang". Any other language gives
                // "Fang Wang". A null part formats as an empty string in either case.
                if (TranslateHelper.CurrentLanguage == "Chinese")
                {
                    return string.Format("{0}{1}", LastName, FirstName);
                }

                return string.Format("{0} {1}", FirstName, LastName);
            }
        }

    }
}
