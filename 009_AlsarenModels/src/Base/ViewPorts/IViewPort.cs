/*
 * View port contract that works inside an update transaction. It combines normalization and
 * physical coordinates with read-only logical settings such as region, flips and units. It
 * converts points, downloads coordinates, checks boundaries and exposes an Updated event.
 */
using System;
using Alsaren.DataManager;
using Alsaren.DataTypes;
using Alsaren.Enums;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Models.Base.ViewPorts
{
	public interface IViewPort : IUpdateTransaction
	{
		bool PhysicalCoordinateReady { get; }
		NormalizationCoordinate Normalization { get; }
		IPhysicalCoordinate Physical { get; }

		IImageBoundary ImageBoundary { get; }
		bool IsFlipHorizontal { get; }
		bool IsFlipVertical { get; }
		RectRegion Region { get; }
		Unit XUnit { get; }
		Unit YUnit { get; }
		event EventHandler Updated;

		/// <summary>
		/// The string produced here is what DeserializeCoordinateValues takes back as XML content.
		/// </summary>
		string SerializeCoordinateValues();
		void DeserializeCoordinateValues(string xmlContent);
		void CheckModify(UpdateIdEnum modificationType);
		DPoint Convert(DPoint point);
		DPoint ConvertBack(DPoint point);
		bool Download();
		DMatrix GetConvertMatrix();
		bool CheckBoundary();
		void UpdateNormalizationCoordinate();
	}
}
