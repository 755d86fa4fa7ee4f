/*
 * Holds references to a unit's on-screen labels, bars and icons plus its health value, death flag
 * and unit reference, each exposed through a plain get/set property; nothing is computed here.
 */
using UnityEngine;

namespace melritec.unity.cosmo
{
public class UnitView : MonoBehaviour {
	
	public UILabel BulletCountLabel;
	public UILabel HealthCountLabel;
	public UILabel UnitLevelLavel;
	
	public UISprite HealtBarFG;
	public UISprite HealthBarBG;
	public UISprite AmmoBarFG;
	
	public UISprite CaptainStar;
	
	public UISprite DeathIcon;
	public UISprite UnitIconBG;
	
	public UITexture UnitIcon;
	
	float health;
	bool isDeath;
	
	Unit m_UnitReference = null;

	public Unit UnitReference {
		get {
			return m_UnitReference;
		}
		set {
			m_UnitReference = value;
		}
	}

	public float Healt{
		get{
			return health;
		}
		set{
			health = value;
		}
	}

	public bool IsDeath{
		get{
			return isDeath;
		}
		set{
			isDeath = value;
		}
	}

	void Start(){

	}
}
}
