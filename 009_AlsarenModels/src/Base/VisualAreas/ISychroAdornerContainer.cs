/*
 * Takes ISychroAdorner instances either singly or as a sequence, and removes them as a sequence.
 */
using System.Collections.Generic;
using Alsaren.Models.Base.Adorners;

namespace Alsaren.Models.Base.VisualAreas
{
	public interface ISychroAdornerContainer
	{
		void AddSychroAdorners(IEnumerable<ISychroAdorner> sychroAdorners);

		void AddSychroAdorner(ISychroAdorner sychroAdorners);

		void RemoveSychroAdorners(IEnumerable<ISychroAdorner> sychroAdorners);
	}
}
