/*
 * Blocks a set of map tiles behind a shield and later opens them. The shield goes up 0.2 seconds
 * after Start, marking each stop tile as a Hill obstacle. ShieldOff clears the obstacles and makes
 * the tiles passable, then after one second fades the shield objects and deactivates them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using melritec.unity.cosmo;
namespace melritec.unity.cosmo
{
	public class EnergyStation : MonoBehaviour {
		public List<Tile> stopTiles = new List<Tile>();
		public List<GameObject> shield = new List<GameObject>();
		// Use this for initialization
		void Start () {
			Invoke("ShieldOn",0.2f);
		}
		void ShieldOn(){
			if(stopTiles.Count>0){
				for(int i=0;i<stopTiles.Count;i++){
					MapManager.Instance.SetCellObstacleType(stopTiles[i].MapPosition, ObstacleType.Hill);
				}
			}
			if(shield.Count>0){
				for(int i=0;i<shield.Count;i++){
					shield[i].SetActive(true);
				}
			}
		}
		public void ShieldOff(){
			if(stopTiles.Count>0){
				for(int i=0;i<stopTiles.Count;i++){
					MapManager.Instance.SetCellObstacleType(stopTiles[i].MapPosition, ObstacleType.None);
					stopTiles[i].GetComponent<Tile>().tileType = TileType.Passable;
				}
			}
			if(shield.Count>0){
				StartCoroutine(Animtation(1));
			}
		}
		IEnumerator Animtation(float time){
			yield return new WaitForSeconds(time);
			for(int i=0;i<shield.Count;i++){
				shield[i].animation.CrossFade("force_field_fade");
			}
			// Waits for the length of the first shield's fade clip for all shields; ShieldOff
			// starts this only when the list is not empty.
			yield return new WaitForSeconds(shield[0].animation["force_field_fade"].length);
			for(int i=0;i<shield.Count;i++){
				shield[i].SetActive(false);
			}
		}
	}
}
