/*
 * Root of the adorner tree, holding a single scan image node named ScanImage that is created along
 * with the tree.
 */
using System.Windows;

namespace Alsaren.Models.Base.Persistence
{
	public class AdornerTree
	{
		public ScanImageAdornerTreeNode ScanImageAdornerTreeNode { get; private set; }

		/// <summary>
		/// Constructor
		/// </summary>
		public AdornerTree()
		{
			ScanImageAdornerTreeNode = new ScanImageAdornerTreeNode("ScanImage");
		}
	}
}
