/*
 * PickupAnim plays the pickup clip, runs Destruct and destroys the object once the clip's length
 * has passed; OnDestroy calls Destruct only while m_WasDestroyed is still false.
 */
using melritec.unity.cosmo;
using UnityEngine;

namespace melritec.unity
{

	public partial class BaseBonus : MonoBehaviour
	{

		public BonusInfoType BonusType;
		public BaseSpawnController Spawn;

		private Point MapPosition_;
		public Point MapPosition
		{
			get { return MapPosition_; }
			set { MapPosition_ = value; }
		}

		protected bool m_WasDestroyed = false;

		public void PickupAnim()
		{
			animation.CrossFade("Pickup_pickup");
			Destruct();
			Destroy(gameObject, animation["Pickup_pickup"].length);
		}

		void OnDestroy()
		{
			if (!m_WasDestroyed)
			{
				Destruct();
			}
		}
	}
}
