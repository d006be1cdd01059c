/*
 * Counts down pending completions. CompleteOne lowers the count, never below zero, and reports
 * whether it has reached zero. For example, initial 2 gives false, then true, then true again.
 */
namespace Alsaren.Models.Base.ImageStorage
{
    public sealed class VrdCountCheck
    {
        private int _current;

        public VrdCountCheck(int initial)
        {
            _current = initial;
        }

        public bool CompleteOne()
        {
            if (_current > 0)
            {
                _current -= 1;
            }
            return _current == 0;
        }
    }
}
