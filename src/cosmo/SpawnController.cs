/*
 * Replaces the delay setter. A new value also resets the counter, and when it reaches the round
 * delay during play, both are zeroed, the end-button callback is detached and spawning passes to
 * BonusManager.
 */
using System;

namespace melritec.unity.cosmo
{
	[System.Serializable]
	public class SpawnController : BaseSpawnController
	{
		public override int CurrentDelay
		{
			get { return CurrentDelay_; }
			set
			{
				if (CurrentDelay_ != value)
				{
					CurrentDelay_ = value;
					CurrentCounterDelay = value;

					if (CurrentDelay_ == SpawRoundDelay && UnityEngine.Application.isPlaying)
					{
						CurrentDelay_ = CurrentCounterDelay = 0;

						if (callBackRef != null)
						{
							InputManager.Instance.bEnd.GetComponent<UIButtonClick>().OnMouseUpClick -= callBackRef;
							callBackRef = null;
						}

						BonusManager.Instance.ControllerSpawn(this);
					}            
				}
			}
		}
	}
}
