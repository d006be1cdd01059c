/*
 * A user record holding authority, name, password and an auto-login flag; a new user starts with
 * authority "user" and an empty name. The == and != operators treat two nulls as equal and a null
 * against a non-null as different, and otherwise compare all four fields through a private Equals.
 */
using System;

namespace Alsaren.Services.SystemServices.UserManage
{
    /// <summary>
    /// 用户
    /// </summary>
    public class User
    {
        /// <summary>
        /// 初始化User实例
        /// </summary>
        public User()
        {
            // Every new user starts with the lowest-named authority unless a caller sets another.
            Authority = "user";
            // Password is left null while the name starts empty.
            UserName = string.Empty;
            
        }

        /// <summary>
        /// 获取或设置用户权限
        /// </summary>
        public string Authority { get; set; }

        /// <summary>
        /// 获取或设置用户名称
        /// </summary>
        public String UserName { get; set; }

        /// <summary>
        /// 获取或设置密码
        /// </summary>
        public String Password { get; set; }

        /// <summary>
        /// 获取或设置是否开机自动登录
        /// </summary>
        public bool IsAutoLogin { get; set; }

        #region Equals Operation Override
        /// <summary>
        /// 用户对象间不等运算符重载
        /// </summary>
        /// <param name="user1">一个用户对象</param>
        /// <param name="user2">另一个用户对象</param>
        /// <returns>返回是否相等</returns>
        public static bool operator !=(User user1, User user2)
        {
            // Null cases mirror the == operator so that != is always its exact negation.
            if (ReferenceEquals(user1, null))
            {
                return !ReferenceEquals(user2, null);
            }

            if (ReferenceEquals(user2, null))
            {
                return true;
            }

            return (!user1.Equals(user2));
        }

        /// <summary>
        /// 用户对象间的等号运算符重载
        /// </summary>
        /// <param name="user1">一个用户对象</param>
        /// <param name="user2">另一个用户对象</param>
        /// <returns>返回是否相等</returns>
        public static bool operator ==(User user1, User user2)
        {
            if (ReferenceEquals(user1, null))
            {
                return ReferenceEquals(user2, null);
            }

            if (ReferenceEquals(user2, null))
            {
                return false;
            }

            return user1.Equals(user2);
        }

        /// <summary>
        /// Equals方法
        /// </summary>
        /// <param name="Obj">参数对象</param>
        /// <returns>返回判等结果</returns>
        private bool Equals(object Obj)
        {
            // Private, so it is reached only through the operators, which have already excluded
            // null; outside callers of Equals get the inherited reference comparison instead.
            User des = (User)Obj;
            // All four fields must match; string comparisons here are ordinal and case-sensitive.
            return this.UserName == des.UserName && this.Password == des.Password && this.Authority == des.Authority && this.IsAutoLogin == des.IsAutoLogin;
        }
        #endregion
    }
}
