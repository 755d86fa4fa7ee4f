/*
 * A capturable platform tile that a unit picks up and carries, with a static Instance set in
 * Awake. Start marks its map cell as holding a flag and caches the first direct child that has an
 * Animation. When a unit acts on the tile, DoAction enables the linked respawn points, and
 * AttachFlag reparents the platform onto the unit and clears the cell. ChangeActiveReachPoints
 * then moves the camera to the current capture objective's markers, and MoveCameraToUnit later
 * returns it to the carrier. DeatachFlag reverses the attachment and restores the cell.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using melritec.unity.cosmo;

namespace melritec.unity.cosmo
{
	public class FlagManager : BaseActiveTile
	{
		#region Fields
		
		public static FlagManager Instance;
		
		/// <summary>
		/// If true while unit capture it will take damage
		/// </summary>
		public bool isDamaged = false;
		
		public GameObject PickedFlagPrefab;
		
		/// <summary>
		/// Reach Points - active parts of map when platform is picked by unit
		/// </summary>
		public RespawnPoint[] RespPointToActive;
		
		/// <summary>
		/// Shadow from TornadoImage object, need to hide it after unit pick up platform
		/// </summary>
		public GameObject ShadowFromObj;
		public float YOffset;
		
		/// <summary>
		/// At start mission unit will lose this amout of HP while trying capture platform, if platform is damaged
		/// </summary>
		public int IncomingDamage = 5;
		
		/// <summary>
		/// Unit wich try to capture
		/// </summary>
		private BaseUnit m_unitPicked;
		private GameObject m_WasParanted;
		private GameObject m_Platform;
		private Animation m_Animation;
		
		#endregion
		
		#region Properties
		
		public GameObject ParantedFlag
		{
			get
			{
				return m_WasParanted;
			}
		}
		
		public BaseUnit UnitWhoPicked
		{
			get
			{
				return m_unitPicked;
			}
		}
		
		public float AnimationLenght
		{
			get
			{
				// Falls back to 1.5 seconds when Start found no animated child.
				return m_Animation != null ? m_Animation["Tesseract_dissect"].length : 1.5f;
			}
		}
		
		#endregion
		
		#region MonoBehaviour
		
		void Awake()
		{
			Instance = this;
		}
		
		void Start()
		{
			InitPosition();
			MapManager.Instance.SetMiscBusy(MapPosition, MiscType.Flag);
			
			for (int i = 0; i < transform.childCount; i++)
			{
				Transform ch = transform.GetChild(i);
				if (ch.animation != null)
				{
					m_Animation = ch.animation;
					break;
				}
			}
		}
		
		#endregion
		
		#region MapObject
		
		public override void DoAction(BaseUnit unit)
		{
			if (RespPointToActive != null)
			{
				foreach (RespawnPoint point in RespPointToActive)
				{
					point.enabled = true;
				}
			}
			AttachFlag(unit);
			
			// Each marker's coroutine waits one second, so the camera returns to the unit a second
			// after that; two markers give a three-second wait. With no markers, MoveCameraToUnit
			// does not run and the platform object stays active with its meshes hidden.
			int numberOfCheckPoints = ChangeActiveReachPoints(true);
			if(numberOfCheckPoints > 0){
				StartCoroutine(MoveCameraToUnit(unit.gameObject, numberOfCheckPoints + 1));
			}
		}

		public void AttachFlag(BaseUnit unit)
		{
			if (ShadowFromObj != null)
			{
				ShadowFromObj.SetActive(false);
			}
			m_unitPicked = unit;
			
			Transform parent = SearchChild(unit.transform, "flag_pivot");
			// A damaged platform, or a unit with no flag_pivot anywhere below it, attaches to the
			// unit's root transform.
			if (parent == null || isDamaged)
			{
				parent = unit.transform;
			}
			
			// With a carried model, the platform's own meshes are hidden and the platform is kept
			// in m_Platform, so MoveCameraToUnit can deactivate it later.
			if (PickedFlagPrefab != null)
			{
				m_WasParanted = Instantiate(PickedFlagPrefab,
				                            parent.transform.position,
				                            parent.transform.rotation) as GameObject;
				m_WasParanted.transform.parent = parent.transform;
				
				m_Platform = gameObject;
				ChangeVisible(gameObject, false);
			}
			
			if (isDamaged)
			{
				ChangeAnimationState(false);
				GetComponentInChildren<RandomAnimPlayer>().enabled = false;
			}
			// Setting parent keeps the world position, so the platform stays in place and is then
			// lifted by YOffset; DeatachFlag subtracts the same offset.
			transform.parent = parent.transform;
			transform.position += new Vector3(0, YOffset, 0);
			unit.CaptureFlag = gameObject;
			
			MapManager.Instance.SetMiscBusy(MapPosition, MiscType.None);
		}
		
		public void DeatachFlag(Unit unit)
		{
			if (ShadowFromObj != null)
			{
				ShadowFromObj.SetActive(true);
			}
			m_unitPicked = null;

			unit.CaptureFlag.transform.parent = null;
			
			if (ParantedFlag != null)
			{
				Destroy(ParantedFlag);

				ChangeVisible(unit.CaptureFlag, true);

				// Once the platform is unparented, its local angles equal its world angles, so
				// this sets a fixed world rotation.
				unit.CaptureFlag.transform.localEulerAngles = new Vector3(270, 0 ,0);
			}
			
			// Reactivates the object, which MoveCameraToUnit deactivates after a capture that had
			// markers.
			unit.CaptureFlag.SetActive(true);
			InitPosition ();
			ChangeActiveReachPoints(false);
			
			if (isDamaged)
			{
				ChangeAnimationState(true);
				GetComponentInChildren<RandomAnimPlayer>().enabled = true;
			}
			unit.CaptureFlag.transform.position -= new Vector3(0, YOffset, 0);
			
			MapManager.Instance.SetMiscBusy(MapPosition, MiscType.Flag);
		}

		public void ChangeVisible(GameObject obj, bool state)
		{
			// The includeInactive flag follows state: showing also reaches inactive children,
			// while hiding reaches only active ones.
			MeshFilter[] meshF = obj.GetComponentsInChildren<MeshFilter> (state);
			foreach (MeshFilter meshFilter in meshF) {
				meshFilter.renderer.enabled = state;
			}
		}
		     
		private void ChangeAnimationState(bool state)
		{
			// Needs the m_Animation found in Start; emission is toggled on every particle system
			// beneath it, and the Tesseract_dissect clip is rewound to its start.
			ParticleSystem[] particles = m_Animation.GetComponentsInChildren<ParticleSystem>();
			for (int i = 0; i < particles.Length; i++)
				particles[i].enableEmission = state;
			
			m_Animation["Tesseract_dissect"].time = 0;
		}

		public void PlayAnim(){
			m_Animation.Play();
		}
		
		/// <summary>
		/// Searches depth-first: each child is checked by name and then searched before its next
		/// sibling; returns null when no descendant matches.
		/// </summary>
		private static Transform SearchChild(Transform tr, string name)
		{
			for (int i = 0; i < tr.childCount; i++)
			{
				Transform ch = tr.GetChild(i);
				if (ch.name == name)
				{
					return ch;
				}
				if (ch.childCount == 0)
					continue;
				
				Transform found = SearchChild(ch, name);
				if (found != null)
					return found;
			}
			return null;
		}
		#endregion
		#region Delayed Things

				/// <summary>
				/// Active and switch off reachPOints
				/// 
				/// Reachpoint - point in tile where unit must come to capture platform
				/// </summary>
				/// <param name='state'>
				/// State.
				/// </param>
				public int ChangeActiveReachPoints(bool state)
				{
					int times = 0;
					// Only the first matching objective still in progress is used, because of the
					// break below; with state false its markers are hidden and 0 is returned.
					foreach(MissionObjective mission in Mission.Instance.missionObjectives){
						if(mission.missionObjectiveType == MissionObjectiveTypes.CaptureCube 
						   || mission.missionObjectiveType == MissionObjectiveTypes.CaptureFlag)
						{
							if(mission.status == MissionObjectiveStatus.InProgress){
								foreach(GameObject marker in mission.effectMarkers){
									if(state){
										// Markers are shown a second later by the coroutine, not
										// here.
										StartCoroutine(MoveCameraToCheckPoint(marker, 1));
										times ++;
									}else{
										marker.SetActive(state);
									}
								}
								break;
							}
							
						}
					}
					return times;
					
				}
				
				/// <summary>
				///	Coroutine wich move camera to target, active point wait some time and move to unit, then active unit control
				/// </summary>
				/// <param name="obj">object with effect</param>
				/// <param name="waitTime">time to wait with alert</param>
				private IEnumerator MoveCameraToCheckPoint(GameObject obj, float waitTime)
				{
					CameraManager.Instance.MoveCamera(obj.transform.position);
					yield return new WaitForSeconds(waitTime);
					obj.SetActive(true);
					BaseCameraManager.isMoving = false;
					InputManager.Instance.EnableMovingInput = true;
				}
				
				private IEnumerator MoveCameraToUnit(GameObject obj, float waitTime)
				{
					yield return new WaitForSeconds(waitTime);
					CameraManager.Instance.MoveCamera(obj.transform.position);
					BaseCameraManager.isMoving = false;
					InputManager.Instance.EnableMovingInput = true;
					if(m_Platform != null)
					{
						// m_Platform holds this same GameObject, so deactivating it hides the
						// platform while it is carried; DeatachFlag turns it back on.
						m_Platform.SetActive(false);
						m_Platform = null;
					}
				}
				#endregion
			}
		}
