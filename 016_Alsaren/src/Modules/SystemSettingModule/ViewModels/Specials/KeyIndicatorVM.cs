/*
 * Holds the on-screen state of one diagnostic key: its lookup name, its description, whether it is
 * pressed and, for rotation keys, which way it last turned. Every setter raises a change
 * notification only when the value actually changes. Reset clears all three flags.
 */
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class KeyIndicatorVM : ViewModel, INamedObject<string>
    {
        private bool _isPress = false;
        private readonly string _keyName;
        /// <summary>
        /// Fixed at construction; the diagnostic view model sets Increased and Decreased only on
        /// indicators where this is true.
        /// </summary>
        private readonly bool _isRotation;
        private bool _increased = false;
        private bool _decreased = false;

        public bool Increased
        {
            get { return _increased; }
            set
            {
                if (_increased != value)
                {
                    _increased = value;
                    RaisePropertyChanged(() => Increased);
                }
            }
        }

        public bool Decreased
        {
            get { return _decreased; }
            set
            {
                if (_decreased != value)
                {
                    _decreased = value;
                    RaisePropertyChanged(() => Decreased);
                }
            }
        }

        public bool IsRotationKey { get { return _isRotation; } }

        public bool IsUpdownKey { get; private set; }

        /// <summary>
        /// Serves as the INamedObject key that the named list uses for TryGetItem lookups.
        /// </summary>
        public string Name { get { return _keyName; } }

        public KeyIndicatorVM(string keyName, string description, bool isRotation = false,bool isUpdownKey=false)
        {
            _keyName = keyName;
            IsUpdownKey = isUpdownKey;
            _isRotation = isRotation;
            this.Description = description;
        }

        public bool IsPress
        {
            get { return _isPress; }
            set
            {
                if (value != _isPress)
                {
                    _isPress = value; RaisePropertyChanged(() => IsPress);
                }
            }
        }

        /// <summary>
        /// Called on every indicator before each refresh, so a key that is no longer reported goes
        /// back to released with no direction.
        /// </summary>
        public void Reset()
        {
            IsPress = false;
            Increased = false;
            Decreased = false;
        }
    }
}
