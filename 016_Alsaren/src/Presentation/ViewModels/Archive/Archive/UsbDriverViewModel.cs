/*
 * Presents one drive as a selectable list entry. The entry shows a label built from the volume
 * label and drive name, plus a translated free-space text. A null drive, or any exception while
 * reading the drive, gives empty texts and a disabled entry.
 */
using System;
using System.Globalization;
using System.IO;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Presentation.ViewModels.Archive.Archive
{
    public class UsbDriverViewModel : ViewModel
    {
        private bool _isSelected;

        public DriveInfo Drive { get; private set; }
        public string UsbDescription { get; private set; }
        public string FreeSapace { get; private set; }
        public bool IsSelected
        {
            get 
            {
                return _isSelected; 
            }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value; 
                    RaisePropertyChanged(()=>IsSelected);
                }                
            }
        }

        public UsbDriverViewModel(DriveInfo driver)
        {
            try
            {
                Drive = driver;

                // For a drive labelled DATA at E:\ this gives "DATA(E:\)".
                UsbDescription = Drive != null ? string.Format("{0}({1})", Drive.VolumeLabel, Drive.Name) : string.Empty;
                // Free space is bytes divided by 1024 cubed, shown with two decimals in the
                // current culture. For example, 16106127360 bytes gives "15.00 GB", or "15,00 GB"
                // where the comma is the decimal separator.
                FreeSapace = Drive != null
                                 ? string.Format(TranslateHelper.Translate("FreeSpace"),
                                                 string.Format("{0} GB",
                                                               (Drive.AvailableFreeSpace/Math.Pow(1024, 3)).ToString(
                                                                   "f2",
                                                                   CultureInfo.CurrentCulture)))
                                 : string.Empty;
                IsEnabled = (Drive != null);
            }
            catch(Exception ex)
            {
                // DriveInfo members such as VolumeLabel and AvailableFreeSpace can throw, for
                // instance when the drive is not ready. Drive was assigned first, so it stays set
                // even though the entry is disabled.
                Logger.WriteLineError("Create UsbDriverViewModel Exception:{0}",ex);                
                UsbDescription = string.Empty;
                FreeSapace = string.Empty;
                IsEnabled = false;
            }            
        }
    }
}
