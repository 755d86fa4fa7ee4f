/*
 * Stores the grid cell under the object's world position on Start, reports whether that cell holds
 * an obstacle, and leaves DoAction for subclasses to override for a unit.
 */
using UnityEngine;

namespace melritec.unity
{
public class BaseActiveTileCore : MonoBehaviour {

	public Point MapPosition;

	public virtual void Start()
	{
		InitPosition();
	}

	public virtual void InitPosition()
	{
		MapPosition = BaseMapManager.BaseInstance.GetCellIndexByPosition(transform.position);
	}

	public bool isObjectInCell { get { return BaseMapManager.BaseInstance.CheckObstacle(MapPosition); } }

	public virtual void DoAction(BaseUnit unit) //классы-наследники будут переопределять этот метод под свои нужды
	{
		Debug.LogWarning("BaseActiveTileCore::DoAction!!!!");
	}
}
}
