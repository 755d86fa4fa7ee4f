using UnityEngine;

namespace melritec.unity.cosmo
{
	// Shakes the object around where it is, by shake * factor; the offset is taken back when the
	// component goes away, so movement made meanwhile is kept.
	public class Shake : MonoBehaviour
	{
		public float shake;
		public float factor = 0.05f;

		private Vector3 m_Offset = Vector3.zero;

		void Update()
		{
			float r = shake * factor;
			Vector3 offset = new Vector3(Random.Range(-r, r), Random.Range(-r, r), Random.Range(-r, r));
			transform.localPosition = transform.localPosition - m_Offset + offset;
			m_Offset = offset;
		}

		void OnDestroy()
		{
			if (transform != null)
				transform.localPosition = transform.localPosition - m_Offset;
			m_Offset = Vector3.zero;
		}
	}
}
