/*
 * Adorner that is steered in integer steps and reports its angle. CanSteer checks a step against a
 * sample line indicator, PreSteer passes SteerCancelEventArgs to handlers, and Steered follows.
 */
using System;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.Roi
{
	public interface ISteerable : IAdorner
	{
		event SteerCancelEventHandler PreSteer;
		event EventHandler Steered;

		double Angle { get; }
		void Steer(int step);
		bool CanSteer(int step, SampleLineIndicatorEnum indicator);
	}

	public delegate void SteerCancelEventHandler(object sender, SteerCancelEventArgs e);
}
