/*
 * Stores the identity of an application (two ids, a name, a category and a user-defined flag) and
 * converts it to and from a flat byte record with AlsarenStreamWriter and AlsarenStreamReader.
 * AlsarenProbe nests this record inside its own bytes, so the field order here is part of the
 * probe's layout too.
 */
using System;
using System.IO;

namespace Alsaren.vCloud.Common.Vid2
{
    public class AlsarenApplication
    {
        public string ApplicationId { get; }

        public string ApplicationOriginalId { get; }

        public string ApplicationName { get; }

        public string ApplicationCategoryName { get; }

        public bool IsUserDefined { get; }

        public AlsarenApplication(string applicationId, string applicationOriginalId, string applicationName, string applicationCategoryName, bool isUserDefined)
        {
            this.ApplicationId = applicationId;
            this.ApplicationOriginalId = applicationOriginalId;
            this.ApplicationName = applicationName;
            this.ApplicationCategoryName = applicationCategoryName;
            this.IsUserDefined = isUserDefined;
        }

        /// <summary>
        /// The layout is four length-prefixed UTF-16 strings (ApplicationId, ApplicationOriginalId,
        /// ApplicationName, ApplicationCategoryName) and then one bool byte; every string must be
        /// non-null, because WriteString encodes it with Encoding.Unicode.
        /// </summary>
        public byte[] ToBytes()
        {
            byte[] data;
            using (var ms = new MemoryStream())
            {
                var writer = new AlsarenStreamWriter(ms);
                writer.WriteString(this.ApplicationId);
                writer.WriteString(this.ApplicationOriginalId);
                writer.WriteString(this.ApplicationName);
                writer.WriteString(this.ApplicationCategoryName);
                writer.WriteBool(this.IsUserDefined);
                data = ms.ToArray();
            }

            return data;
        }

        /// <summary>
        /// Reads the fields in exactly the order ToBytes wrote them; swapping any two ReadString
        /// calls would silently put values into the wrong properties, since all four strings share
        /// the same prefixed format.
        /// </summary>
        public static AlsarenApplication FromBytes(byte[] bytes)
        {
            AlsarenApplication application;
            using (var ms = new MemoryStream(bytes))
            {
                ms.Position = 0;
                var reader = new AlsarenStreamReader(ms);
                var id = reader.ReadString();
                var originalId = reader.ReadString();
                var name = reader.ReadString();
                var category = reader.ReadString();
                // Any nonzero byte reads back as true, because ReadBool uses
                // BitConverter.ToBoolean.
                var isUserDefined = reader.ReadBool();
                application = new AlsarenApplication(id, originalId, name, category, isUserDefined);
            }

            return application;
        }
    }
}
