/*
 * Five expansion material kinds numbered 0 to 4, from warehouse expansion to points.
 */
namespace Melvator.Types
{
	public enum ExpandMaterialType
	{
		WarehouseExpand = 0,
		QltonhouseExpand = 1,
		LandExpand = 2,
		ObstacleRemove = 3,
		MelvatorPoint = 4,
	}
}
