/*
 * Holds one shared comment font size, read from the system setting named CommentFontSize and kept
 * in step with it. The lazily built singleton reads the size once at construction and subscribes
 * to the setting's ValueChanged only when the setting exists. Each change re-reads and parses the
 * setting, and falls back to the PanelResources app setting (default text 21.333) when the setting
 * is missing or unparsable. Bindings see every new value through the CommentFontSize property
 * notification.
 */
using System;
using System.Runtime.CompilerServices;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base.Parameters;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.CommentModule.View
{
    public class CommentsFontSizeVM : ViewModel
    {
        private static CommentsFontSizeVM _instance;
        private double _commentFontSize;
        public double CommentFontSize
        {
            get { return _commentFontSize; }
            set
            {
                _commentFontSize = value;
                RaisePropertyChanged(() => CommentFontSize);
            }
        }

        public static CommentsFontSizeVM Instance
        {
            // The instance is created on first access with no locking.
            get { return _instance ?? (_instance = new CommentsFontSizeVM()); }
        }

        private CommentsFontSizeVM()
        {
            ISystemSettingManager sm = ServiceManager.Instance.GetService<ISystemSettingManager>();
            ParameterBase fontSizeParameter = ((NamedList<string, ParameterBase>)sm.Parameters).TryGetItem("CommentFontSize");
            // The size is read at once, falling back when the setting does not exist; only an
            // existing setting gets the handler.
            OnCommentTextFontChanged(this, EventArgs.Empty);
            if (null != fontSizeParameter)
            {
                fontSizeParameter.ValueChanged += OnCommentTextFontChanged;
            }
        }

        void OnCommentTextFontChanged(object sender, EventArgs e)
        {
            ISystemSettingManager sm = ServiceManager.Instance.GetService<ISystemSettingManager>();
            ParameterBase fontSizeParameter = ((NamedList<string, ParameterBase>)sm.Parameters).TryGetItem("CommentFontSize");
            double newSize;
            // Example: a setting whose text is 18 gives 18, while text that is not a number, or no
            // setting at all, takes the else branch.
            if (null != fontSizeParameter && double.TryParse(fontSizeParameter.GetAsString(), out newSize))
            {
            }
            else //不管怎么样，给默认参数。
            {
                // double.Parse throws if the app setting holds text that is not a number.
                newSize = double.Parse(ResourceManager.AppSettings("PanelResources", "CommentFontSize", "21.333"));
            }
            CommentFontSize = newSize;
        }
    }
}
