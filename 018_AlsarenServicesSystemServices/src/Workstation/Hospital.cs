/*
 * Hospital details with an id, a name and an FTP folder name. Name and FtpFolderName raise
 * property-change notifications only when the value actually changes, while Id is a plain
 * auto-property that raises none.
 */
#region Importing References

using Alsaren.Infrastructure.ViewModels;

#endregion

namespace Alsaren.Services.SystemServices.Workstation
{
    /// <summary>
    /// 医院信息.
    /// </summary>
    public class Hospital : NotificationObject
    {
        private string _name;

        private string _ftpFolderName;

        /// <summary>
        /// 获取、设置医院ID.
        /// </summary>
        public long Id
        {
            get;
            set;
        }

        /// <summary>
        /// 获取、设置医院名称.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                // String inequality is ordinal, so assigning an identical name raises no
                // notification.
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged(() => Name);
                }
            }
        }

        /// <summary>
        /// 获取、设置ftp文件夹名.
        /// </summary>
        public string FtpFolderName
        {
            get { return _ftpFolderName; }
            set
            {
                if (_ftpFolderName != value)
                {
                    _ftpFolderName = value;
                    RaisePropertyChanged(() => FtpFolderName);
                }
            }
        }

        /// <summary>
        /// 复制当前医院信息.
        /// </summary>
        /// <returns>复制后的医院信息.</returns>
        public Hospital Clone()
        {
            // A new instance with the three values copied; handlers attached to this object are
            // not carried over to the copy.
            return new Hospital { Id = Id, Name = Name, FtpFolderName = FtpFolderName };
        }
    }
}
