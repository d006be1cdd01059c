/*
 * Minimal parameter contract: a read-write scope and a setter that attaches an
 * IValueChangeHandler, whose ValueChanging returns a Boolean and whose ValueChanged returns
 * nothing.
 */
using Alsaren.DataManager.Infrastructure.Records;
using Alsaren.Infrastructure.Converters;
using Alsaren.Infrastructure.Utils.Extensions;
using Alsaren.Core.ValueConverter;
using Alsaren.Core.Utils;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Modes;

namespace Alsaren.Models.Base.Parameters
{
	/// <summary>
	/// 模式参数假接口.
	/// </summary>
	public interface IModeParameter
	{
		#region Properties (1)

		/// <summary>
		/// Scope is one of Acq, Record, ProcessManager, DM or Local; an unset value reads as None,
		/// the zero default.
		/// </summary>
		ParameterScopeEnum Scope { get; set; }

		#endregion Properties

		void SetValueChangeHandler(IValueChangeHandler handler);
	}
}
