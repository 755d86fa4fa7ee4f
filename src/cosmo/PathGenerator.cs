using UnityEngine;
using melritec.unity.cosmo.units;

namespace melritec.unity.cosmo
{
	// An artillery rocket: flies on an arc from where it was made to the shot's target
	// (BaseUnit.targetPos) in BaseUnit.flyTime, then raises OnEndMove once.
	public class PathGenerator : MonoBehaviour
	{
		public delegate void EndMoveHandler();
		[field: System.NonSerialized]
		public event EndMoveHandler OnEndMove;

		private Vector3 m_Start;
		private Vector3 m_End;
		private float m_Height;
		private float m_Duration;
		private float m_Time;
		private bool m_Done;

		void Start()
		{
			m_Start = transform.position;
			m_End = BaseUnit.targetPos;
			m_Duration = BaseUnit.flyTime > 0 ? BaseUnit.flyTime : 1f;

			// The shooter's Art settings give the launch angle and the scatter of the volley.
			float angle = 15f;
			float radius = 0f;
			Unit shooter = BaseUnit.shootObj as Unit;
			Art art = shooter != null ? shooter.art : null;
			if (art != null)
			{
				angle = art.deltaAngle;
				radius = art.deltaRadius;
			}
			m_End += new Vector3(Random.Range(-radius, radius), 0, Random.Range(-radius, radius));
			m_Height = Vector3.Distance(m_Start, m_End) * 0.25f * (float)System.Math.Tan(angle * Mathf.Deg2Rad);
		}

		void Update()
		{
			if (m_Done)
				return;

			m_Time += Time.deltaTime;
			float t = Mathf.Min(1f, m_Time / m_Duration);
			Vector3 pos = Vector3.Lerp(m_Start, m_End, t) + Vector3.up * (4f * m_Height * t * (1f - t));
			if (pos != transform.position)
				transform.LookAt(pos);
			transform.position = pos;

			if (t >= 1f)
			{
				m_Done = true;
				if (OnEndMove != null)
					OnEndMove();
			}
		}
	}
}
