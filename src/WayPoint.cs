/*
 * One step of a path: a world position and the next step, which is null at the end.
 */
using UnityEngine;

public class WayPoint
{
    public Vector3 position;

    public WayPoint next;

	public WayPoint(Vector3 position, WayPoint next)
	{
		this.position = position;
		this.next = next;
	}
}
