/*
 * OBDistance measurement item with behaviour inherited from MultiMethodItem. It only rejects metas
 * that are null or whose base type is not OBDistance.
 */
using System;

namespace Alsaren.Modules.MeasureModule.Primitives.AutoOB
{
	using Alsaren.Modules.MeasureModule.Items;
	using ItemMetas;

	class OBDistance : MultiMethodItem
	{
		internal OBDistance (ItemMeta meta, IMeasureItem parent = null)
			: base (meta, parent)
		{
			if (meta == null ||
			    meta.BaseType != MeasureTypes.OBDistance) {
				throw new ArgumentException ();
			}
		}

		public static OBDistance Create(ItemMeta meta, IMeasureItem parent)
		{
			if (meta == null ||
				meta.BaseType != MeasureTypes.OBDistance) {
				throw new ArgumentException ();
			}
			return new OBDistance (meta, parent);
		}
	}
}
