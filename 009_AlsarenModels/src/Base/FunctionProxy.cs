using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// event argument for function change event or collection change event.
    /// </summary>
    /// <typeparam name="T">Type of new function.</typeparam>
    public class FunctionChangedArgs<T> where T : class, IFunction
    {
        /// <summary>
        /// Action type of a function change event.
        /// </summary>
        public FunctionChangedAction Action { get; private set; }

        /// <summary>
        /// New function
        /// </summary>
        public T NewFunction { get; private set; }

        /// <summary>
        /// Old function.
        /// </summary>
        public T OldFunction { get; private set; }

        /// <summary>
        /// Constructor fo FunctionChangedArgs.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="newFunction"></param>
        /// <param name="oldFunction"></param>
        public FunctionChangedArgs(FunctionChangedAction action, T newFunction, T oldFunction)
        {
            Action = action;
            NewFunction = newFunction;
            OldFunction = oldFunction;
        }
    }

    /// <summary>
    /// This class implement the facade method pattern, its main responsibility is used as a interface for UI to access function when
    /// visual changes, added because of auto work
    /// </summary>
    /// <typeparam name="T">Type of function that need monitor the change of visual </typeparam>
    public class FunctionFacade<T> where T : class, IFunction
    {
        /// <summary>
        /// Receives every change, including the Remove raised by DeActivate.
        /// </summary>
        private readonly Action<FunctionChangedArgs<T>> _registerHandler;
        private IScanImage _scanImage;
        private bool _isActive;

        /// <summary>
        /// Function
        /// </summary>
        public T Function { get; private set; }

        /// <summary>
        /// Name of facade class
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">function</param>
        /// <param name="registerHandler">function changed handler</param>
        public FunctionFacade(string name, Action<FunctionChangedArgs<T>> registerHandler)
        {
            Name = name;
            if (registerHandler == null)
            {
                throw new ArgumentNullException("registerHandler");
            }
            _registerHandler = registerHandler;
        }

        /// <summary>
        /// Invoke _registerHandler method
        /// </summary>
        public void Activate()
        {
            // Repeated activation does nothing. In backend storage context it logs and stays
            // inactive.
            if (_isActive) return;
            if (ServiceManager.IsInBackendStorageContext())
            {
                Logger.WriteLineError("This function<{0}> is supposed NERVER to be used in backend storage context.", Name);
                return;
            }
            if (_scanImage == null)
            {
                var serve = ServiceManager.Instance.GetService<IProbeManager>();
                if (serve == null)
                {
                    throw new NullReferenceException("Probe manager not initialized!");
                }
                _scanImage = serve.ScanImage;
            }
            // Subscribes and then syncs immediately, so the handler gets the current function as
            // an Add right away.
            _scanImage.ActiveVisualChanged += OnActiveVisualChanged;
            OnActiveVisualChanged(_scanImage, EventArgs.Empty);
            _isActive = true;
        }

        /// <summary>
        /// Reset Function and invoke _registHandle
        /// </summary>
        public void DeActivate()
        {
            // Clears the function and reports it as removed, so handlers never keep a stale
            // function after deactivation.
            if (!_isActive) return;
            _scanImage.ActiveVisualChanged -= OnActiveVisualChanged;
            if (Function != null)
            {
                var lastFunction = Function;
                Function = null;
                _registerHandler(new FunctionChangedArgs<T>(FunctionChangedAction.Remove, null, lastFunction));
            }
            _isActive = false;
        }

        private void OnActiveVisualChanged(object sender, EventArgs e)
        {
            // Looked up by this facade's name. A function of another type becomes null through the
            // as cast and is treated as removal.
            var function = _scanImage.ActiveVisual == null ? null : _scanImage.ActiveVisual.SupportedFunctions.TryGetItem(Name) as T;
            UpdateFunction(function);
        }

        private void UpdateFunction(T function)
        {
            // Reference comparison, so re-raising the same instance produces no event.
            if (Function == function) return; // avoid to repeat update same function

            // Run if f == null || name == function.Name
            if (function == null || string.Equals(Name, function.Name))
            {
                var lastFunction = Function;
                Function = function;
                // null to function gives Add, function to null gives Remove, and one function to
                // another gives Replace.
                var action = FunctionChangedAction.Replace;
                if (lastFunction == null && Function != null)
                {
                    action = FunctionChangedAction.Add;
                }
                else if (lastFunction != null && Function == null)
                {
                    action = FunctionChangedAction.Remove;
                }
                _registerHandler(new FunctionChangedArgs<T>(action, Function, lastFunction));
            }
            else
            {
                Logger.WriteLineError("Can't assosiate function adapter:{0} with function:{1}", Name, function.Name);
            }
        }
    }
}
