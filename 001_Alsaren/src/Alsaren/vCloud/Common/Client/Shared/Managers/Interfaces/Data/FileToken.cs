/*
 * Splits a token of the form url/fileName into its two parts and rejoins them with '/' in
 * ToString.
 */
using System.IO;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class FileToken
    {
        public string Url { get; }

        public string FileName { get; }

        public FileToken(string fileToken)
        {
            // Exactly one '/' is accepted: "host/a.png" gives Url "host" and FileName "a.png",
            // while "a/b/c" or a token without '/' throws.
            var urlAndFileName = fileToken.Split('/');

            if (urlAndFileName.Length == 2)
            {
                Url = urlAndFileName[0];
                FileName = urlAndFileName[1];
            }
            else
            {
                throw new InvalidDataException("Wrong file token format");
            }
        }

        public override string ToString()
        {
            return string.Format("{0}/{1}", Url, FileName);
        }
    }
}
