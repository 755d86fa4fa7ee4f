/*
 * Every minDelay to maxDelay seconds, crossfades to a random clip among all the Animation's
 * states; the first wait counts from each enable.
 */
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.cosmo
{
	// Plays a random clip of the object's Animation every few seconds while enabled.
	public class RandomAnimPlayer : MonoBehaviour
	{
		public float minDelay = 3f;
		public float maxDelay = 8f;

		private float m_NextTime;

		void OnEnable()
		{
			m_NextTime = Time.time + Random.Range(minDelay, maxDelay);
		}

		void Update()
		{
			if (Time.time < m_NextTime)
				return;
			// Rescheduled before the checks, so a missing Animation is not retried every frame.
			m_NextTime = Time.time + Random.Range(minDelay, maxDelay);

			Animation anim = animation;
			if (anim == null)
				return;

			List<string> clips = new List<string>();
			foreach (AnimationState state in anim)
				clips.Add(state.name);
			if (clips.Count > 0)
				anim.CrossFade(clips[Random.Range(0, clips.Count)]);
		}
	}
}
