/*
 * Keeps one value-changed handler attached to a named parameter of the current mode, moving it off
 * the old mode's parameter and onto the new one when Update receives a different mode.
 */
using System;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;

namespace Alsaren.Models.Base.Utilities
{
	public class ParameterSubscriber
	{
		private readonly RecordParams _parameterName;

		private readonly EventHandler _handler;

		private IMode _mode;

		public ParameterSubscriber(RecordParams parameterName, EventHandler handler)
		{
			if (handler == null)
			{
				throw new ArgumentNullException("handler");
			}
			_parameterName = parameterName;
			_handler = handler;
		}

		public void Update(IMode mode)
		{
			// The same mode, including null twice, does nothing, so repeated calls neither
			// double-subscribe nor re-raise the handler.
			if (mode != _mode)
			{
				if (_mode != null)
				{
					ParameterBase parameterBase = _mode.Parameters.TryGetItem(_parameterName);
					if (parameterBase != null)
					{
						parameterBase.ValueChanged -= _handler;
					}
				}
				_mode = mode;
				if (_mode != null)
				{
					ParameterBase parameterBase2 = _mode.Parameters.TryGetItem(_parameterName);
					if (parameterBase2 != null)
					{
						parameterBase2.ValueChanged += _handler;
						// Raised once right away with the parameter as sender; if the new mode
						// lacks the parameter, nothing is attached or raised.
						_handler(parameterBase2, EventArgs.Empty);
					}
				}
			}
		}
	}
}
