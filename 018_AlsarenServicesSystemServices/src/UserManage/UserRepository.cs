/*
 * Keeps the in-memory user list and the last logged-in user, and writes them back as ini sections.
 * The data is loaded from a factory ini file, with a user-defined ini file laid over it. The
 * constructor resolves both paths and loads at once. Add and Remove change the list, while Logon
 * and AutoLogon set LastLoginUser and save straight to the user-defined file. Passwords stay in
 * memory exactly as read, either plaintext or "PBKDF2:salt:hash". Saving turns plaintext into such
 * a hash, and Logon hashes the typed password with the stored salt before comparing the two
 * SecureString values character by character.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.ParamMetas;
using System.Runtime;

namespace Alsaren.Services.SystemServices.UserManage
{
    /// <summary>
    /// UserRepository
    /// </summary>
    public class UserRepository
    {
        /// <summary>
        /// user路径
        /// </summary>
        public const string UserValuePath = @"..\etc\systemsetting\user.ini";

        /// <summary>
        /// 默认用户名称
        /// </summary>
        public const string UserRepositoryFile = "user.ini";

        /// <summary>
        /// 用户名头名称
        /// </summary>
        public const string SectionHeaderUserRecord = "UserRecord_";

        /// <summary>
        /// 用户名称
        /// </summary>
        public const string KeyUserNameUser = "UserName";

        /// <summary>
        /// 用户密码
        /// </summary>
        public const string KeyUserPassword = "Password";

        /// <summary>
        /// 保存的密码是其加盐哈希 "PBKDF2:盐:哈希"；不带此前缀的（如出厂文件中的）是明文
        /// </summary>
        public const string PasswordHashPrefix = "PBKDF2:";

        /// <summary>
        /// PBKDF2 iteration count used both when storing and when checking. The count is not saved
        /// in the hash string, so changing it makes every stored hash fail to match at Logon.
        /// </summary>
        private const int PasswordHashIterations = 10000;

        /// <summary>
        /// 用户权限
        /// </summary>
        public const string KeyUserAuthority = "Authority";

        /// <summary>
        /// 所有用户自登陆
        /// </summary>
        public const string KeyUserAutoLogin = "IsAutoLogin";

        /// <summary>
        /// 最近登陆用户
        /// </summary>
        public const string SectionLastLoginUser = "LastLoginUser";

        /// <summary>
        /// Factory file under the root path. It is read first and is written only when it is
        /// missing.
        /// </summary>
        private readonly string _factoryUserPath;

        /// <summary>
        /// User-defined file. Its keys override the factory file, and it is the default target of
        /// SaveUsersInformation.
        /// </summary>
        private readonly string _userDefineUserPath;

        private bool _isModified;

        #region Properties
        /// <summary>
        /// Gets or sets 存储可用用户信息的容器
        /// </summary>
        public IList<User> AvailableUsers { get; private set; }

        /// <summary>
        /// Gets or sets 最近登录用户（不论成功与否） 
        /// </summary>
        public User LastLoginUser { get; private set; } 
        #endregion

        /// <summary>
        /// 初始化用户repository
        /// </summary>
        public UserRepository()
        {
            // the etc file
            _factoryUserPath = Path.Combine(ServiceManager.RootPath, UserValuePath);
            _userDefineUserPath = Path.Combine(ServiceManager.UserDefinedPath, UserRepositoryFile);

            // The list must exist before LoadUsersInformation runs, because that method clears it
            // rather than creating it. LastLoginUser starts as a new User until a LastLoginUser
            // section names a loaded user.
            AvailableUsers = new List<User>();
            LastLoginUser = new User();
            LoadUsersInformation();
        }

        /// <summary>
        /// 向可用用户表中添加用户
        /// </summary>
        /// <param name="user">要添加的用户</param>
        public void Add(User user)
        {
            // Names are compared exactly. A user whose name is already present is silently
            // ignored, so the first entry for a name wins.
            var availableUser = AvailableUsers.FirstOrDefault(x => x.UserName == user.UserName);

            if (availableUser == null)
                AvailableUsers.Add(user);
        }

        /// <summary>
        /// 从可用用户表中移除用户
        /// </summary>
        /// <param name="user">要移除的用户</param>
        public void Remove(User user)
        {
            // Membership uses the list's equality check on User, not the name. A user that is not
            // in the list is ignored.
            if (AvailableUsers.Contains(user))
            {
                AvailableUsers.Remove(user);
            }
        }

        /// <summary>
        /// Save user information file
        /// </summary>
        /// <param name="file">file path</param>
        public void SaveUsersInformation(string file = null)
        {
            // With no path given, the user-defined file is written and the factory file is left
            // untouched.
            if (string.IsNullOrEmpty(file))
            {
                file = _userDefineUserPath;
            }

            try
            {
                // FileMode.Create truncates any existing file, so the whole repository is
                // rewritten on every save. WriteThrough asks the OS to write through its cache to
                // disk.
                using (var streamWriter = new FileStream(file, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 65536, FileOptions.WriteThrough))
                {
                    using (var writer = new StreamWriter(streamWriter))
                    {
                        foreach (var user in AvailableUsers)
                        {
                            // Each user becomes a [UserRecord_<name>] section with four
                            // tab-indented key = value lines, and LoadUsersInformation finds users
                            // by this prefix. IsAutoLogin is written as True or False, which
                            // bool.Parse reads back.
                            var SectionName = SectionHeaderUserRecord + user.UserName;
                            writer.WriteLine("[{0}]", SectionName);
                            writer.WriteLine("\t{0} = {1}", KeyUserNameUser, user.UserName);
                            // A plaintext password gets a freshly salted hash on every save while
                            // the in-memory value stays plaintext, so repeated saves write
                            // different salts for the same password. A value that is already a
                            // hash is written unchanged.
                            writer.WriteLine("\t{0} = {1}", KeyUserPassword, ProtectPassword(user.Password));
                            writer.WriteLine("\t{0} = {1}", KeyUserAuthority, user.Authority);
                            writer.WriteLine("\t{0} = {1}", KeyUserAutoLogin, user.IsAutoLogin);
                            writer.WriteLine();
                        }

                        // The LastLoginUser section is written only for a user with a non-empty
                        // name and carries three keys, without IsAutoLogin. On load, only its
                        // UserName is used.
                        if (LastLoginUser != null)
                        {
                            if (!string.IsNullOrEmpty(LastLoginUser.UserName))
                            {
                                writer.WriteLine("[{0}]", SectionLastLoginUser);
                                writer.WriteLine("\t{0} = {1}", KeyUserNameUser, LastLoginUser.UserName);
                                writer.WriteLine("\t{0} = {1}", KeyUserPassword, ProtectPassword(LastLoginUser.Password));
                                writer.WriteLine("\t{0} = {1}", KeyUserAuthority, LastLoginUser.Authority);
                                writer.WriteLine();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any I/O failure is only logged, so callers get no signal that nothing, or only
                // part, was written.
                Logger.WriteLineError(ex.Message);
            }
        }

        /// <summary>
        /// Indication to AvaliableUsers is updated
        /// </summary>
        /// <param name="updatedUsers">影射当前可用用户列表</param>
        /// <returns>可用用户列表是否发生修改</returns>
        public bool IsAvailableUsersUpdated(IList<User> updatedUsers)
        {
            // A count mismatch is enough to return true. Otherwise each current user must have a
            // == match somewhere in updatedUsers, and order does not matter.
            if (AvailableUsers.Count != updatedUsers.Count)
            {
                return true;
            }

            foreach (var user in AvailableUsers)
            {
                bool containFlag = false;
                foreach (var updatedUser in updatedUsers)
                {
                    if (user == updatedUser)
                    {
                        containFlag = true;
                        break;
                    }
                }

                if (!containFlag)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets a value indicating whether 用户名是否合法
        /// </summary>
        /// <param name="userName">检验的用户名</param>
        /// <returns>检验结果</returns>
        public bool IsUserNameValid(string userName)
        {
            if (string.IsNullOrEmpty(userName))
            {
                return false;
            }

            // A name is valid only if it is non-empty and exactly matches (ordinal,
            // case-sensitive) a loaded user name.
            return AvailableUsers.Any(user => String.Equals(user.UserName, userName));
        }

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="userName">用户名</param>
        /// <param name="password">密码</param>
        /// <returns>返回是否登陆成功</returns>
        public bool Logon(string userName, SecureString password)
        {
            if (!IsUserNameValid(userName))
            {
                return false;
            }

            using (var securePassword = new SecureString())
            {
                // First cannot fail here because IsUserNameValid has just confirmed that the name
                // exists.
                var pwd = this.AvailableUsers.First(x => x.UserName == userName).Password;
                // Example: the stored value is 'PBKDF2:<32 hex salt>:<64 hex hash>', so
                // Split(':')[1] is the salt. Hashing the typed text with that salt yields a full
                // string in the same format, which is then compared with the stored string as a
                // whole. A stored plaintext password is compared with the typed text directly.
                if (pwd.StartsWith(PasswordHashPrefix, StringComparison.Ordinal))
                {
                    // A saved password is its salted hash: the typed one is hashed with the same salt.
                    password = HashPassword(password, pwd.Split(':')[1]);
                }

                // The stored value is copied into a SecureString so both sides can go through
                // SecureStringEqual. The using block disposes this copy.
                foreach (char c in pwd)
                {
                    securePassword.AppendChar(c);
                }

                if (SecureStringEqual(password, securePassword))
                {
                    // A successful logon records the user and saves at once, which also rewrites
                    // any plaintext passwords as hashes.
                    var user = AvailableUsers.FirstOrDefault(x => string.Equals(x.UserName, userName));
                    LastLoginUser = user;
                    SaveUsersInformation();
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 使用指定的用户名自动登陆
        /// </summary>
        /// <param name="userName">用户名</param>
        /// <returns>自动登陆成功返回true，否则返回false</returns>
        public bool AutoLogon(string userName)
        {
            // An empty name resets LastLoginUser to a new User and fails. An unknown name fails
            // and keeps the previous LastLoginUser. Only the name is checked; no password is
            // compared.
            if (string.IsNullOrEmpty(userName))
            {
                LastLoginUser = new User();
                return false;
            }

            var user = AvailableUsers.FirstOrDefault(x => string.Equals(x.UserName, userName));
            if (user == null)
            {
                return false;
            }

            LastLoginUser = user;
            SaveUsersInformation();
            return true;
        }

        /// <summary>
        /// method looks at the secure strings and determines if 
        /// there contents is the same.
        /// </summary>
        /// <param name="s1">string 1</param>
        /// <param name="s2">string 2</param>
        /// <returns>是否相等</returns>
        private static unsafe bool SecureStringEqual(SecureString s1, SecureString s2)
        {
            // Null arguments throw. Different lengths return false before any unmanaged copy is
            // made.
            if (s1 == null)
            {
                throw new ArgumentNullException("s1");
            }

            if (s2 == null)
            {
                throw new ArgumentNullException("s2");
            }

            if (s1.Length != s2.Length)
            {
                return false;
            }

            IntPtr bstr1 = IntPtr.Zero;
            IntPtr bstr2 = IntPtr.Zero;
            // Marks the following try/finally as a constrained region, so the finally that zeroes
            // and frees both BSTR copies is prepared to run.
            RuntimeHelpers.PrepareConstrainedRegions();

            try
            {
                bstr1 = Marshal.SecureStringToBSTR(s1);
                bstr2 = Marshal.SecureStringToBSTR(s2);
                char* ptr1 = (char*)bstr1.ToPointer();
                char* ptr2 = (char*)bstr2.ToPointer();

                // BSTR contents end with a NUL terminator and the lengths are already equal, so
                // the loop walks both strings to the end. The first differing character returns
                // false.
                while (*ptr1 != 0 && *ptr2 != 0)
                {
                    if (*ptr1 != *ptr2)
                    {
                        return false;
                    }

                    ptr1++;
                    ptr2++;
                }

                return true;
            }
            finally
            {
                // ZeroFreeBSTR clears the unmanaged plaintext before freeing it. The checks skip
                // any copy that was never made because the conversion threw.
                if (bstr1 != IntPtr.Zero)
                {
                    Marshal.ZeroFreeBSTR(bstr1);
                }

                if (bstr2 != IntPtr.Zero)
                {
                    Marshal.ZeroFreeBSTR(bstr2);
                }
            }
        }

        /// <summary>
        /// 保存用的密码：明文换成其加盐哈希，已是哈希的原样保留
        /// </summary>
        private static string ProtectPassword(string password)
        {
            // A value that already carries the prefix is treated as a hash and kept as is. Null
            // falls through and HashPassword hashes it as empty text.
            if (password != null && password.StartsWith(PasswordHashPrefix, StringComparison.Ordinal))
            {
                return password;
            }

            // The 16 random bytes become a 32-character uppercase hex salt once the dashes that
            // BitConverter.ToString inserts are removed.
            var salt = new byte[16];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(salt);
            }

            return HashPassword(password, BitConverter.ToString(salt).Replace("-", string.Empty));
        }

        /// <summary>
        /// 密码的加盐哈希 "PBKDF2:盐:哈希"（十六进制，不含 '=' 与 '#'，按 ini 值读回不变）
        /// </summary>
        private static string HashPassword(string password, string salt)
        {
            // The salt bytes are the ASCII codes of the hex text, not the raw random bytes, so
            // Logon can rebuild them from the stored string. The 32 derived bytes give a
            // 64-character hex hash.
            using (var pbkdf2 = new Rfc2898DeriveBytes(password ?? string.Empty, Encoding.ASCII.GetBytes(salt), PasswordHashIterations))
            {
                return PasswordHashPrefix + salt + ":" + BitConverter.ToString(pbkdf2.GetBytes(32)).Replace("-", string.Empty);
            }
        }

        /// <summary>
        /// Overload for typed passwords. It copies the SecureString to an unmanaged BSTR, reads
        /// that into a string for hashing, and returns the full 'PBKDF2:salt:hash' text as a new
        /// SecureString.
        /// </summary>
        private static SecureString HashPassword(SecureString password, string salt)
        {
            IntPtr bstr = Marshal.SecureStringToBSTR(password);
            try
            {
                var hashed = new SecureString();
                foreach (char c in HashPassword(Marshal.PtrToStringBSTR(bstr), salt))
                {
                    hashed.AppendChar(c);
                }

                return hashed;
            }
            finally
            {
                // Zeroes and frees the BSTR even if hashing throws.
                Marshal.ZeroFreeBSTR(bstr);
            }
        }

        private void InitializeProductUser()
        {
            // Replaces the list with a single user whose name, password and authority are all
            // 'admin'. The password stays plaintext in memory, while the factory file that is
            // written gets its hash.
            AvailableUsers = new List<User> { new User { UserName = "admin", Password = "admin", Authority = "admin" } };
            SaveUsersInformation(_factoryUserPath);
        }

        private Dictionary<string, Dictionary<string, string>> LoadUserParameters(string file, Dictionary<string, Dictionary<string, string>> preDefines)
        {
            // Merges one ini file into preDefines, which is changed in place when given. Keys
            // found in the file overwrite existing keys section by section, and new sections are
            // added whole. Example: the factory UserRecord_admin has Password = admin and the user
            // file has Password = PBKDF2:...; the result keeps the other factory keys but takes
            // the user file's Password.
            var parameters = preDefines ?? new Dictionary<string, Dictionary<string, string>>();

            // A missing file returns the input unchanged, so the user-defined file does not need
            // to exist.
            if (!File.Exists(file))
            {
                return parameters;
            }

            // Load param file
            try
            {
                using (var fileStream = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    var loader = new ParameterMetaLoader();
                    var defaultValues = loader.LoadDefaultValues(fileStream);

                    // 采用覆盖的方式来构造用户参数字典
                    foreach (var section in defaultValues)
                    {
                        if (parameters.ContainsKey(section.Name))
                        {
                            var parameter = parameters[section.Name];
                            foreach (var kv in section.Parameters)
                            {
                                parameter[kv.Key] = kv.Value;
                            }
                        }
                        else
                        {
                            var parameterSection = section.Parameters.ToDictionary(x => x.Key, x => x.Value);
                            parameters[section.Name] = parameterSection;
                        }
                    }
                }

                return parameters;
            }
            catch (Exception ex)
            {
                // A parse failure is logged, and whatever sections were merged before it are still
                // returned.
                Logger.WriteLineError("Failed to parse file {0}. Ex:{1}", file, ex.Message);
            }

            return parameters;
        }

        /// <summary>
        /// LoadUsersInformation
        /// </summary>
        public void LoadUsersInformation()
        {
            Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>>();
            var productFilePath = _factoryUserPath;
            AvailableUsers.Clear();

            // The user-defined file is read only when the factory file exists. Without it, the
            // factory default is rebuilt and written instead, and LastLoginUser is left as it was.
            if (File.Exists(productFilePath))
            {
                // parse user.ini file
                var productUsers = LoadUserParameters(productFilePath, null);
                sections = LoadUserParameters(_userDefineUserPath, productUsers);

                foreach (var sectionKv in sections)
                {
                    // Sections named UserRecord_ plus at least one more character are users; 11 is
                    // the length of SectionHeaderUserRecord, and the match is case-sensitive. Each
                    // such section must hold all four keys and an IsAutoLogin that parses as a
                    // bool, otherwise the indexer or bool.Parse throws. Those exceptions are not
                    // caught here.
                    if (sectionKv.Key.Length > SectionHeaderUserRecord.Length 
                        && string.Compare(sectionKv.Key.Substring(0, 11), SectionHeaderUserRecord, false) == 0)
                    {
                        User user = new User();
                        user.UserName = sectionKv.Value[KeyUserNameUser];
                        user.Password = sectionKv.Value[KeyUserPassword];
                        user.Authority = sectionKv.Value[KeyUserAuthority];
                        user.IsAutoLogin = bool.Parse(sectionKv.Value[KeyUserAutoLogin]);

                        // The name comes from the UserName key, not from the section suffix. The
                        // first section with a given name wins.
                        var availableUser = AvailableUsers.FirstOrDefault(x => x.UserName == user.UserName);
                        if (availableUser == null)
                            AvailableUsers.Add(user);
                    }
                }

                if (sections.ContainsKey(SectionLastLoginUser))
                {
                    string userName = sections[SectionLastLoginUser][KeyUserNameUser];
                    // The last-login name is matched against the loaded users. If none matches,
                    // LastLoginUser keeps its previous value.
                    foreach (User user in this.AvailableUsers.Where(user => user.UserName == userName))
                    {
                        this.LastLoginUser = user;
                        break;
                    }
                }
            }
            else
            {
                this.InitializeProductUser();
            }
        }
    }
}
