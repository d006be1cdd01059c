/*
 * Reports whether a string parses as an IP address through IPAddress.TryParse, treating null and
 * empty as invalid and discarding the parsed value.
 */
using System.Net;

namespace vCloud.Windows.Utilities
{
    /// <summary>
    /// IP地址验证类
    /// </summary>
    public class IPAddressValidator
    {
        /// <summary>
        /// 检查给定的地址是否可以解析为IP地址
        /// </summary>
        /// <param name="address">需要验证的IP地址字符串</param>
        /// <returns>true:IP地址有效,false:IP地址无效</returns>
        public static bool IsAddressValid(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return false;
            }

            IPAddress ip;
            return IPAddress.TryParse(address, out ip);
        }
    }
}
