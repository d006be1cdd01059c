/*
 * Builds and parses the text carried in a QR code: a prefix followed by key=value pairs joined by
 * '&'. QrCodeParameter keeps the pairs in one dictionary. AddItem and AddEncryptItem fill it,
 * SerializeToString turns it into text, and Deserialize rebuilds an instance from that text.
 * Values written with AddEncryptItem are stored encoded and stay encoded through serialization and
 * parsing, so they must be read back with GetDecodeValue. Plain values are read with GetValue.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;

namespace Alsaren.vCloud.Mobile.ViewModel
{
    /// <summary>
    /// Text pieces of the QR payload format, for example Alsaren:AccountId=x&amp;AccountName=y.
    /// </summary>
    public class QrCodeParameterConstant
    {
        public const string Prefix = "Alsaren:";
        public const string AndSymbol = "&";
        public const string EqualSymbol = "=";
        public const string VCloundTerminalSplit = "://";

        public const string AccountId = "AccountId";
        public const string AccountName = "AccountName";
        public const string VCloudTerminal = "VCloudTerminal";
    }
    public class QrCodeParameter
    {
        /// <summary>
        /// Holds one value per key; AddItem replaces an existing value rather than adding a second
        /// one, so the last write wins.
        /// </summary>
        private readonly Dictionary<string, string> _parameters;

        public QrCodeParameter()
        {
            _parameters = new Dictionary<string, string>();
        }

        /// <summary>
        /// With keys a=1 and b=2 this gives Alsaren:a=1&amp;b=2; no pairs gives an empty string.
        /// Pair order follows the dictionary's enumeration. Keys and values are not escaped, so
        /// '&amp;' or '=' in them breaks parsing.
        /// </summary>
        public string SerializeToString()
        {
            string result = string.Empty;
            if (_parameters.Any())
            {
                result = _parameters.Aggregate(QrCodeParameterConstant.Prefix, (current, parameter) => 
                    current + $"{parameter.Key}{QrCodeParameterConstant.EqualSymbol}{parameter.Value}{QrCodeParameterConstant.AndSymbol}");

                // Aggregate leaves a '&' after every pair, so the trailing one is removed here:
                // a=1 and b=2 first give Alsaren:a=1&b=2& and end as Alsaren:a=1&b=2.
                result = result.TrimEnd(QrCodeParameterConstant.AndSymbol.ToCharArray());
            }
            return result;
        }

        public void AddEncryptItem(string key, string value)
        {

            AddItem(key, EncryptHelper.Encode(value));
        }

        /// <summary>
        /// Decodes only when the key exists; a missing key yields an empty string without calling
        /// Decode.
        /// </summary>
        public string GetDecodeValue(string key)
        {
            return _parameters.ContainsKey(key)
               ? EncryptHelper.Decode(_parameters[key])
               : string.Empty;
        }

        public string GetValue(string key)
        {
            return _parameters.ContainsKey(key) ? _parameters[key] : string.Empty;
        }

        public void AddItem(string key, string value)
        {
            // Removing first lets Add replace an existing key instead of throwing on a duplicate.
            if (_parameters.ContainsKey(key))
            {
                _parameters.Remove(key);
            }
            _parameters.Add(key, value);
        }




        public static QrCodeParameter Deserialize(string content)
        {
            var parameter = new QrCodeParameter();
            // Text without the prefix yields an empty parameter set instead of an error.
            if (content.StartsWith(QrCodeParameterConstant.Prefix))
            {
                content = content.Substring(QrCodeParameterConstant.Prefix.Length);
                string[] values = content.Split(QrCodeParameterConstant.AndSymbol.ToCharArray());
                foreach (var value in values)
                {
                    // Each segment must hold an '='. The limit of 2 keeps any later '=' in the
                    // value, so a=b=c gives key a and value b=c.
                    string[] keyValue = value.Split(QrCodeParameterConstant.EqualSymbol.ToCharArray(), 2);
                    string key = keyValue[0];
                    string v = keyValue[1];
                    parameter.AddItem(key, v);
                }
            }
            return parameter;
        }
    }
}
