/*
 * Holds one row as a list of string fields, plus the row's full line text in LineText; nothing
 * here fills or splits either one.
 */
using System.Windows;
using System.Collections.Generic;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Items;

namespace Alsaren.Modules.MeasureModule.OBGraphs
{
	class CsvRow : List<string>
	{
		public string LineText { get; set; }
	}
}
