/*
 * Groups placed fruit trees into square blocks, preferring 3x3 (MainGroupLength) over 2x2
 * (SubGroupLength). MakeGroup checks each cell a tree covers: GetGroup scans a 5x5 window around
 * it with a largest-square table, and GetValidGroup picks the candidate with the smallest col+row
 * whose cells are all trees, at least one complete. For a 3x3 block, IsExistRemoveGroup first
 * dissolves the groups those trees already belong to. Each new TreeGroup is kept in the static
 * Groups list; the removal methods call ClearGroup before dropping a group from it.
 */
using System.Collections.Generic;
using UnityEngine;
using Melvator.Farm;
using Melvator.Types;
using Melvator.Model;

public class TreeGroupMgr
{
	public const int MainGroupLength = 3;
	public const int SubGroupLength = 2;

	// 스테틱 할당없이 항목정렬을 위한 델리게이트 변수
    private static System.Comparison<TempGroupInfo> __cmp_x_plus_y;

	public static List<TreeGroup> Groups = new List<TreeGroup>();


	public static bool RemoveAllGroups()
	{
		if (Groups == null) return false;

		for (int i = 0; i < Groups.Count; i++)
		{
			if (Groups[i] != null)
			{
				Groups[i].ClearGroup();
			}
		}

		Groups.Clear();

		return true;
	}

	// 지목된 나무들을 하나의 그룹에 묶기 위해 기존에 만들어져 있는 그룹들을 제거한다.
	public static bool RemoveGroup(TreeGroup group)
	{
		if (Groups == null) return false;
		if (group == null) return false;

		// ClearGroup runs even for a group not in Groups, and the method still returns true.
		group.ClearGroup();
        Groups.Remove(group);

		return true;
	}

	// 이미 만들어져 있는 그룹을 해제하고 그 그룹에 속한 나무들로 그룹을 다시 만든다.
	public static bool ReMakeGroup(TreeGroup group)
	{
		if (group == null) return false;

		List<FruitTree> memberList = new List<FruitTree>();
		// Every slot of the [col, row] Members array is copied, nulls included; MakeGroups skips
		// the nulls.
		for (int col = 0; col < group.Members.GetLength(0); col++)
		{
			for (int row = 0; row < group.Members.GetLength(1); row++)
			{
				memberList.Add(group.Members[col, row]);
			}
		}

		group.ClearGroup();
		Groups.Remove(group);
		MakeGroups(memberList);

		return true;
	}

	// 하나의 점에서 뻗어나갈 수 있는 최대치가 몇개가 될지 미리 선정을 해서 선정된 최대치를 넘을 경우 그룹해제를 하기 위해 사용된다.
	public static bool IsExistRemoveGroup(TempGroupInfo info)
	{
		// Only 3x3 candidates qualify; it dissolves the groups held by the nine trees from the
		// root back to (RootCol-2, RootRow-2) and returns false at the first cell that is not a
		// fruit tree.
		if (info == null || info.GroupLength != MainGroupLength)
		{
			return false;
		}

        for(int idx_0 = info.GroupLength, idx_a = 0; idx_a < idx_0; ++idx_a)
        {
            for(int idx_1 = 0; idx_1 < idx_0; ++idx_1)
            {
                var building = Farm.Instance.Terrain.Tiles.GetBuilding(info.RootCol - idx_a, info.RootRow - idx_1);
                if (building == null)
                {
                    return false;
                }

                var tree = building as FruitTree;
                if (tree == null)
                {
                    return false;
                }

                if (tree.TreeGroup != null)
                {
                    RemoveGroup(tree.TreeGroup);
                }

                tree.TreeGroup = null;
            }
        }

		return true;
	}

	// 사용자가 나무를 건설 혹은 구매했을 경우 새로운 나무그룹을 검색한다.
	public static void MakeGroups(List<FruitTree> fruitList)
	{
		if (fruitList == null || fruitList.Count <= 0) return;

		for (int i = 0; i < fruitList.Count; i++)
		{
			if (fruitList[i] == null) continue;

			MakeGroup(fruitList[i]);
		}
	}

	// 사용자가 나무를 배치한 이후 그룹핑을 한다.
	public static bool MakeGroup(Facility facility)
	{
		if (facility == null)
		{
			return false;
		}

		if (!CheckTreeState(facility))
		{
			return false;
		}

		// Each footprint cell is tried as the centre of a 5x5 search, and the method returns after
		// the first group TreeGroup.MakeGroup accepts, so one call forms at most one group.
		for (int idx_1 = facility.Col; idx_1 < facility.Col + facility.ColSize; ++idx_1)
		{
			for (int idx_2 = facility.Row; idx_2 < facility.Row + facility.RowSize; ++idx_2)
			{
				TempGroupInfo groupInfo = GetGroup(idx_1, idx_2);
				if (groupInfo == null || !groupInfo.IsValid())
				{
					continue;
				}

				if (groupInfo.GroupLength == MainGroupLength)
				{
					if (!IsExistRemoveGroup(groupInfo))
					{
						continue;
					}
				}

				TreeGroup group = new TreeGroup();
				if (group.MakeGroup(groupInfo))
				{
					Groups.Add(group);

					return true;
				}
			}
		}

		return false;
	}

	// 배치될 나무가 그룹핑이 가능한 나무인지 확인을 한다.
	public static bool CheckTreeState(Facility facility)
	{
		// Trees already in a 3x3 group are rejected, so GetGroup reads them as empty and a new
		// block cannot overlap one; trees in smaller groups still count.
		if (facility == null)	return false;

		if (facility.Data.Type != FacilityType.FruitTree &&
			facility.Data.Type != FacilityType.FruitBush)
		{
			return false;
		}
		
		var tree = facility as FruitTree;
		if (tree == null)
		{
			return false;
		}

		// 그룹이 만들어져 있는 나무에 그룹을 만드는 것을 방지하기 위해 MainGroupLength와 같을 경우 리턴을 한다.
		if (tree.TreeGroup != null && tree.TreeGroup.GroupLength == MainGroupLength)
		{
			return false;
		}

		return true;
	}

	/*
	 * 유효하지 않는 나무들을 걸러내기 위해 리스트 정렬을 실시한다.
	 * 정렬순서는 x, y 값을 더한 값이며 값이 작은 순서대로 오름차순을 하였다.
	 */
	public static TempGroupInfo GetValidGroup(List<TempGroupInfo> groups, int length)
	{
		// For 2x2 candidates none of the trees may already belong to a group.
		if (groups == null || groups.Count <= 0)
		{
			return null;
		}

		bool isExistMainSize = length == MainGroupLength;

		// 스태틱 할당으로 GC보다 우리가 할당해서 사용할 수 있도록 전역적으로 선언
		if ( __cmp_x_plus_y == null ) {
			__cmp_x_plus_y = ( TempGroupInfo x, TempGroupInfo y ) => {
				if ( x.RootCol + x.RootRow > y.RootCol + y.RootRow ) {
					return 1;
				} else if ( x.RootCol + x.RootRow == y.RootCol + y.RootRow ) {
					return 0;
				} else {
					return -1;
				}
			};
		}
		// List.Sort is not stable, so candidates with equal sums may come back in any order.
		groups.Sort( __cmp_x_plus_y );

		for (int i = 0; i < groups.Count; i++)
		{
			bool isInvalid = false;
			bool isVaild = false;

            for(int idx_0 = 0; idx_0 < length; ++idx_0)
            {
                for(int idx_1 = 0; idx_1 < length; ++idx_1)
                {
                    // The square extends from the root toward lower col and row, matching GetGroup
                    // recording a root at the far corner of its square.
                    var building = Farm.Instance.Terrain.Tiles.GetBuilding(groups[i].RootCol - idx_0, groups[i].RootRow - idx_1);
                    if (building == null)
    				{
    					isInvalid = true;
    					break;
    				}

    				var tree = building as FruitTree;
    				if (tree == null)
    				{
    					isInvalid = true;
    					break;
    				}

    				if (!isExistMainSize)
    				{
    					if (tree.TreeGroup != null)
    					{
    						isInvalid = true;
    						break;
    					}
    				}

    				if (tree.State == FacilityState.Complete)
    				{
    					isVaild = true;
    				}
                }

				if (isInvalid)
				{
					break;
				}
			}

			if (isVaild)
			{
				if (!isInvalid)
				{
					return groups[i];
				}
			}
		}

		return null;
	}

	private static int GetMinValue(int left, int bottom, int leftBottom)
	{
		return Mathf.Min(Mathf.Min(left,bottom), leftBottom);
	}

	/// <summary>
	/// Builds a 5x5 table with origin (col-2, row-2), so the queried cell sits at [2,2]. Edge cells
	/// hold 1 for a groupable tree, else 0; each inner cell holds the minimum of its neighbours one
	/// col lower, one row lower and one of each lower, plus 1: the side of the largest groupable
	/// square ending there. Example: if [1,1], [1,2] and [2,1] are 1 and [2,2] is a tree, [2,2]
	/// becomes 2.
	/// </summary>
	private static TempGroupInfo GetGroup(int col, int row)
	{
		List<TempGroupInfo> validSubGroups = new List<TempGroupInfo>();
		List<TempGroupInfo> validMainGroups = new List<TempGroupInfo>();

		int buildingMatrixSize = MainGroupLength + SubGroupLength;
		int[,] groupMatrix = new int[buildingMatrixSize, buildingMatrixSize];

		int newCol = col - SubGroupLength;
		int newRow = row - SubGroupLength;

		for (int i = 0; i < buildingMatrixSize; i++)
		{
			Facility facility = Farm.Instance.Terrain.Tiles.GetBuilding(newCol + i, newRow);
			if (CheckTreeState(facility))
			{
				groupMatrix[i, 0] = 1;
			}
			else
			{
				groupMatrix[i, 0] = 0;
			}
		}

		for (int i = 0; i < buildingMatrixSize; i++)
		{
			Facility facility = Farm.Instance.Terrain.Tiles.GetBuilding(newCol, newRow + i);
			if (CheckTreeState(facility))
			{
				groupMatrix[0, i] = 1;
			}
			else
			{
				groupMatrix[0, i] = 0;
			}
		}

		for (int i = 1; i < buildingMatrixSize; i++)
		{
			for (int j = 1; j < buildingMatrixSize; j++)
			{
				Facility facility = Farm.Instance.Terrain.Tiles.GetBuilding(newCol + i, newRow + j);
				if (!CheckTreeState(facility))
				{
					groupMatrix[i, j] = 0;
				}
				else
				{
					int minValue =  TreeGroupMgr.GetMinValue(
						groupMatrix[i, j - 1],
						groupMatrix[i - 1, j],
						groupMatrix[i - 1, j - 1]);

					groupMatrix[i, j] = minValue + 1;

					// Only cells equal to exactly 3 or 2 become candidates, rooted at their
					// absolute col and row.
					if (groupMatrix[i, j] == TreeGroupMgr.MainGroupLength)
					{
						validMainGroups.Add(new TempGroupInfo()
						{
							RootCol = newCol + i,
							RootRow = newRow + j,
							GroupLength = TreeGroupMgr.MainGroupLength
						});
					}
					else if (groupMatrix[i, j] == TreeGroupMgr.SubGroupLength)
					{
						validSubGroups.Add(new TempGroupInfo()
						{
							RootCol = newCol + i,
							RootRow = newRow + j,
							GroupLength = TreeGroupMgr.SubGroupLength
						});
					}
				}
			}
		}

		// A valid 3x3 candidate always wins; 2x2 candidates are tried only when none passes.
		if (validMainGroups != null && validMainGroups.Count > 0)
		{
			TempGroupInfo mainGroup = TreeGroupMgr.GetValidGroup(validMainGroups, TreeGroupMgr.MainGroupLength);
			if (mainGroup != null)
			{
				return mainGroup;
			}
		}

		if (validSubGroups != null && validSubGroups.Count > 0)
		{
			TempGroupInfo subGroup = TreeGroupMgr.GetValidGroup(validSubGroups, TreeGroupMgr.SubGroupLength);
			if (subGroup != null)
			{
				return subGroup;
			}
		}

		return null;
	}
}
