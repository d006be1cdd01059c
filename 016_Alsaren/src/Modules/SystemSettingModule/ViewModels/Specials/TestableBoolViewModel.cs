using System;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    /// <summary>
    /// A checkable checkbox that can call a test method if it is checking.
    /// If the test method returns false, the checkbox will be uncheck.
    /// </summary>
    public class TestableBoolViewModel : BoolViewModel
    {
        /// <summary>
        /// While any breaker is alive, checking the box skips the test. Levels nest, so the test
        /// stays skipped until every breaker is disposed.
        /// </summary>
        class TestBreaker : IDisposable
        {
            readonly TestableBoolViewModel _owner;

            public TestBreaker(TestableBoolViewModel owner)
            {
                _owner = owner;
                _owner._testBreakLevel++;
            }

            public void Dispose()
            {
                _owner._testBreakLevel--;
            }
        }

        readonly Func<bool> _testMethod;

        int _testBreakLevel = 0;

        public TestableBoolViewModel(string name, Func<bool> testMethod)
            : base(name)
        {
            _testMethod = testMethod;
        }

        protected override void OnIsCheckedChanged()
        {
            // The test runs only when the box goes to checked. A false result unchecks the box
            // before listeners are told.
            if (_testMethod != null && _testBreakLevel == 0)
                if (IsChecked)
                    if (!_testMethod())
                        IsChecked = false;
            base.OnIsCheckedChanged();
        }

        /// <summary>
        /// Use in a using block to set the value without running the test.
        /// </summary>
        public IDisposable CreateTestBreaker()
        {
            return new TestBreaker(this);
        }
    }
}
