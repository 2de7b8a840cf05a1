/*
 * A serializable pair naming the conveyor a belt starts from and the one it leads to.
 */
using UnityEngine;

[System.Serializable]
public class ConveyorBelt
{
	public Conveyor fromConveyor;
	public Conveyor toConveyor;
	
	public ConveyorBelt() {}
	public ConveyorBelt(Conveyor from, Conveyor to)
	{
		fromConveyor = from;
		toConveyor = to;
	}
	
	public void AddConveyorToList(Conveyor conveyor)
	{
	}
	
	public void Convey()
	{
	}	
}
