/*
 * Lays out the children in a grid on the local XZ plane when Reposition runs, which can be started
 * from the context menu.
 */
using UnityEngine;

namespace Melvator.UnityUtils
{
	public class DecoGrid : MonoBehaviour
	{
		public int colSize;
		public int rowSize;
		public int colCount;
		
		[ContextMenu("Execute")]
		public void Reposition()
		{
			// A colCount of 0 puts all the children in one row.
			int col = (this.colCount == 0) ? this.transform.childCount : this.colCount;
			
			for (int i = 0, imax = this.transform.childCount; i < imax; ++i)
			{
				Transform t = this.transform.GetChild(i);
				
				Vector3 pos = Vector3.zero;
				
				int row_index = i / col;
				
				// This is (i mod col) × colSize. With col 3, colSize 2 and i 4, row_index is 1, z
				// is 8 − 6 = 2 and x is rowSize.
				pos.z	= this.colSize * i - row_index * (col * this.colSize);
				
				pos.x = row_index * this.rowSize;
				
				t.localPosition = pos;
			}
		}
	}
}
