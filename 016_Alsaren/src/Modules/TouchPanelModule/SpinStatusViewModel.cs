/*
 * Holds the stuck flag of one spin button: it raises a property change only when the flag flips,
 * and it logs an error only on the change to stuck.
 */
namespace Alsaren.Modules.TouchPanelModule
{
    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.ViewModels;

    public class SpinStatusViewModel : NotificationObject
    {
        private bool _stucked;
        private readonly int _index;

        public SpinStatusViewModel(int index) : base()
        {
            _index = index;
        }

        public bool Stucked
        {
            get { return _stucked; }
            internal set
            {
                if (_stucked != value)
                {
                    _stucked = value;

                    this.RaisePropertyChanged(() => this.Stucked);
                    if (value)
                    {
                        Logger.WriteLineError("Spin button {0} stuck detected", _index);

                    }
                }
            }
        }

        /// <summary>
        /// Zero means no hold is being timed, and Reset sets it back to zero.
        /// </summary>
        internal long LastStuckTick { get; set; }

        internal void Reset()
        {
            this.LastStuckTick = 0;
            this.Stucked = false;
        }
    }
}
