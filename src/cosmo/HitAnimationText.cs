using UnityEngine;

namespace melritec.unity.cosmo
{
	// Floating pop-up text: the label in child 0 rises and fades, then the object goes away.
	public class HitAnimationText : MonoBehaviour
	{
		public float lifeTime = 1.0f;
		public float riseSpeed = 1.0f;

		private UILabel m_Label;
		private float m_Time;
		// Only a pop-up started by SetObject rises and goes away; other users of the prefab
		// (the mission objective text) move and destroy it themselves.
		private bool m_Started;

		public void SetObject(Vector3 position, string text)
		{
			if (transform.childCount > 0)
			{
				m_Label = transform.GetChild(0).GetComponent<UILabel>();
				if (m_Label != null)
					m_Label.text = text;
			}
			transform.position = position;
			m_Time = 0;
			m_Started = true;
		}

		void Update()
		{
			if (!m_Started)
				return;
			m_Time += Time.deltaTime;
			transform.position += Vector3.up * (riseSpeed * Time.deltaTime);
			if (m_Label != null && lifeTime > 0)
				m_Label.alpha = 1f - Mathf.Min(1f, m_Time / lifeTime);

			if (m_Time >= lifeTime)
				Destroy(gameObject);
		}
	}
}
