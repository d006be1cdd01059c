// Written for the build: declared nowhere in the sources. A picture file offered for import (a body mark): the file
// and whether it is chosen; a change of the choice is told to the window that listed it.
using System;
using System.IO;
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Modules.BodyPatternModule.View
{
    public class ImageViewModel : ViewModel
    {
        private readonly Action<ImageViewModel> _selectionChanged;
        private bool _isSelected;

        private ImageViewModel(FileInfo fileInfo, Action<ImageViewModel> selectionChanged)
        {
            FileInfo = fileInfo;
            _selectionChanged = selectionChanged;
        }

        public FileInfo FileInfo { get; private set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value) return;
                _isSelected = value;
                RaisePropertyChanged(() => IsSelected);
                _selectionChanged?.Invoke(this);
            }
        }

        /// <summary>
        /// No view model for a file that is not there.
        /// </summary>
        public static ImageViewModel CreateImageViewModel(FileInfo fileInfo, Action<ImageViewModel> selectionChanged)
        {
            return fileInfo != null && fileInfo.Exists ? new ImageViewModel(fileInfo, selectionChanged) : null;
        }

        public static ImageViewModel CreateImageViewModel(string filePath, Action<ImageViewModel> selectionChanged)
        {
            return CreateImageViewModel(new FileInfo(filePath), selectionChanged);
        }
    }
}
