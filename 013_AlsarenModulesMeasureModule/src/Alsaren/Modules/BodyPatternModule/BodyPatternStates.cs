/*
 * Defines three shared BaseState instances, Idle, Running and Pause, each created once with a name
 * and a distinct number.
 */
namespace Alsaren.Modules.BodyPatternModule
{
    using Alsaren.Models.Base;

	public static class BodyPatternStates
	{
		public static readonly BaseState Idle = new BaseState("Idle", 0);
		public static readonly BaseState Running = new BaseState("Running", 20);
		public static readonly BaseState Pause = new BaseState("Pause", 40);
	}
}
