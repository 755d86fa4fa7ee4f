/*
 * Base for active map tiles: InitPosition registers the tile with Mission after base setup, and
 * DoAction only logs a warning unless a subclass overrides it.
 */
using UnityEngine;

namespace melritec.unity.cosmo
{
public class BaseActiveTile : BaseActiveTileCore 
{
    public BaseActiveTile()
    {
    }

    public override void Start()
    {
        base.Start();
        
	
    }

    public override void InitPosition()
	{
		base.InitPosition();
		
		Mission.Instance.AddActiveTile(this);
	}

    public override void DoAction(BaseUnit unit)
    {
        Debug.LogWarning("BaseActiveTile::DoAction!!!!");
    }
}
}
