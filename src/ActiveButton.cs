/*
 * A map tile that, when a unit triggers it, runs one scripted effect chosen by tileType: an
 * explosion around a mine, a meteorite shower, a volcano with lava, robot animations, a mushroom
 * animation, a light, or replacing tiles with holes. DoAction stores the triggering unit and calls
 * ActivateTile. ActivateTile plays the tile's own animation, points the camera at the effect site
 * and schedules the matching effect method by name with Invoke. Each effect ends by starting
 * waitAnimationTime, which brings the camera back to the selected unit and re-enables camera and
 * input. The shared position field is set in Start and overwritten by several effects before use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using melritec.unity;
using melritec.unity.cosmo;

public class ActiveButton: BaseActiveTile 
{	
	public GameObject positionObject;
	
	/// <summary>
	/// ActivateTile runs one branch per value; the explosion and changeTile types also skip the
	/// Mission call that deletes buttons of the same type.
	/// </summary>
	public enum ActiveTileType {explosion, meteorite, vulcano, robotAnimation, playAnimation, turnOnLight, changeTile};
	public ActiveTileType tileType; //default - explosion
	
	public GameObject explosion; // pre-built explosion
	public GameObject exlMine; //active object 1
	public int damageCenter;
	public int damageRange;

	public GameObject meteorite; // pre-built meteorite
	public int meteoriteCount; // number of meteorite drops
	
	public GameObject mushroom; // pre-built mushroom
	
	public GameObject light_; // pre-built turn on-light	
	
	public GameObject vulcanoExlp; //pre built vulcano explosion
	public GameObject vulcanoNew; //pre built lava


	public GameObject anim; // tile destroy animation
	/// <summary>
	/// Paired by index with tileNew: tileMove hides tile[i] and shows tileNew[i], so tileNew needs
	/// at least as many entries as tile.
	/// </summary>
	public List<Tile> tile = new List<Tile>();
	public List<Tile> tileNew = new List<Tile>();
	
	/// <summary>
	/// For the robotAnimation type, the first entry's position is the camera target, so the list
	/// needs at least one element.
	/// </summary>
	public List<GameObject> robotAnimations = new List<GameObject>();
	
	
	/// <summary>
	/// Set by DoAction; the coroutine for the last tile in tileMove calls Select(true) on it.
	/// </summary>
	private BaseUnit unit = null; // for hook mission end event
	private Vector3 position;
	/// <summary>
	/// Built by Meteorite and read by meteoritFall, which picks drop cells from it at random.
	/// </summary>
	private List<Point> reachablePoints;
	private Vector3[] explRad;
	
	
	/// <summary>
	/// InitPosition comes from the base class and registers the tile with Mission. Without
	/// positionObject, position keeps its default of Vector3.zero until an effect overwrites it.
	/// </summary>
	void Start()
	{
		InitPosition();
		if(positionObject != null) {
			position = positionObject.transform.position;
		}
		
	}
	public override void DoAction(BaseUnit unit) {
		this.unit = unit;
		InputManager.Instance.BreakUndo();
		ActivateTile();
	}
	
	public void ActivateTile() {
		if(tileType != ActiveButton.ActiveTileType.explosion && 
			tileType != ActiveButton.ActiveTileType.changeTile) 
				Mission.Instance.DeleteSameTypeActiveButtons(tileType);
		animation.Play();
		// Invoke finds the effect method by its string name only at run time, so renaming
		// RobotAnimation, Explosion, Meteorite, PlayAnimation, TurnOnLight, Vulcano or Tile
		// requires the same change here.
		if(tileType == ActiveButton.ActiveTileType.robotAnimation) {
			position = robotAnimations[0].transform.position;
			CameraManager.Instance.MoveCamera(position);
			Invoke("RobotAnimation", 1);
		}
		if(tileType == ActiveButton.ActiveTileType.explosion) {
			position = exlMine.transform.position;
			CameraManager.Instance.MoveCamera(position);
			Invoke("Explosion", 1);
		}
		
		if(tileType == ActiveButton.ActiveTileType.meteorite) {
			// This is only the camera target; Meteorite picks its cells around the button's own
			// cell, and meteoritFall later overwrites position with each drop cell.
			position = InputManager.Instance.GetSelectedUnit().gameObject.transform.position;
			CameraManager.Instance.MoveCamera(position);
			Invoke("Meteorite", 0.5f);
		}
		
		if(tileType == ActiveButton.ActiveTileType.playAnimation) {
			CameraManager.Instance.MoveCamera(mushroom.transform.position);
			Invoke("PlayAnimation", 1);
			
		}
		if(tileType == ActiveButton.ActiveTileType.turnOnLight) {
			CameraManager.Instance.MoveCamera(light_.transform.position);
			Invoke("TurnOnLight", 1);
		}
		
		if(tileType == ActiveButton.ActiveTileType.vulcano) {
			// The volcano uses the position taken from positionObject in Start.
			CameraManager.Instance.MoveCamera(position);
			Invoke("Vulcano", 1);
		}
		
		if(tileType == ActiveButton.ActiveTileType.changeTile) {
			CameraManager.Instance.MoveCamera(tile[0].transform.position);
			Invoke("Tile", 1);
		}
	}
    /// <summary>
    /// For each tile, this spawns the destroy animation at the tile's cell and destroys it 1 s
    /// after its particle duration. It also starts tileMove to run after the particle start delay
    /// plus 0.2 s. The camera return is timed from the last spawned animation's duration and does
    /// not refresh possible damage.
    /// </summary>
    private void Tile()
    {
		GameObject anima = null;
		
		Effects.Instance.PlayUnitEffect(Effects.Instance.DestroyUnit, Random.Range(0, 2));
		
        for (int i = 0; i < tile.Count; i++)
        {
            anima = Instantiate(anim, MapManager.Instance.GetPositionByCellIndex(tile[i].MapPosition), Quaternion.identity) as GameObject;
            Destroy(anima, anima.GetComponent<ParticleSystem>().duration + 1);
			StartCoroutine(tileMove(anima.GetComponent<ParticleSystem>().startDelay + 0.2f, i));
        }
        StartCoroutine(waitAnimationTime(anima.GetComponent<ParticleSystem>().duration, false));
    }
	
    /// <summary>
    /// Runs once per tile index and damages only what stands on that tile, so an object is hit
    /// once.
    /// </summary>
    private IEnumerator tileMove(float time, int index)
    {
        yield return new WaitForSeconds(time);
		BaseUnit.flyTime = 0;
		
        BaseObject obj = MapManager.Instance.GetObjectByCellIndex(tile[index].MapPosition);
        if (obj != null)
        {
			// 500 damage is applied to whatever stands on the cell before it turns into a hole.
			DamageUnit(obj, 500);
        }
		yield return new WaitForSeconds(0.1f);
		
		
		// After a further 0.1 s, the old tile and its replacement both become Flyable, and each
		// one's own map cell is set to a Hole obstacle.
		tile[index].tileType = TileType.Flyable;
		MapManager.Instance.SetCellObstacleType(tile[index].MapPosition, ObstacleType.Hole);
		tile[index].gameObject.SetActive(false);
		tileNew[index].gameObject.SetActive(true);
		tileNew[index].tileType = TileType.Flyable;
		MapManager.Instance.SetCellObstacleType(tileNew[index].MapPosition, ObstacleType.Hole);
		// Only the coroutine for the last index reselects the unit stored by DoAction.
		if(index == tile.Count - 1) {
		unit.Select(true);
			}
    }
	
	/// <summary>
	/// The lava object is shown after the explosion's start delay plus 0.2 s. The camera returns
	/// after the particle duration, and the explosion object is removed 1 s after that.
	/// </summary>
	private void Vulcano()
	{
		Effects.Instance.PlayUnitEffect(Effects.Instance.DestroyUnit, Random.Range(0, 2));
		GameObject explosion = Instantiate(vulcanoExlp, position, Quaternion.identity) as GameObject;
		Destroy(explosion.gameObject, explosion.GetComponent<ParticleSystem>().duration + 1);
		StartCoroutine(waitAnimationTime(explosion.GetComponent<ParticleSystem>().duration));
		StartCoroutine(showLava(explosion.GetComponent<ParticleSystem>().startDelay + 0.2f));
	}
	
	private IEnumerator showLava(float time)
	{
		yield return new WaitForSeconds(time);
		vulcanoNew.SetActive(true);
	}
	
	/// <summary>
	/// The drop area is a ring: cells within 4 neighbours of the button's cell, minus those within
	/// 1, minus obstacles. An outer cell that matches an inner one is overwritten with the marker
	/// (-100, -100, -100), so the check after the inner loop skips it.
	/// </summary>
	private void Meteorite()
	{
		Point centralPoint = MapManager.Instance.GetCellIndexByPosition(gameObject.transform.position);
		Vector3[] outerCells = MapManager.Instance.GetCellNeighbors(centralPoint, 4);
		Vector3[] innerCells = MapManager.Instance.GetCellNeighbors(centralPoint, 1);
		reachablePoints = new List<Point>();
		for(int i = 0; i < outerCells.Length; i++) {
			for(int j = 0; j < innerCells.Length; j++) {
				if(innerCells[j] == outerCells[i]) {
					outerCells[i] = new Vector3(-100, -100, -100);
				}
			}
			if(outerCells[i] != new Vector3(-100, -100, -100) && 
				MapManager.Instance.CheckObstacle(MapManager.Instance.GetCellIndexByPosition(outerCells[i])) == false)
			{
				reachablePoints.Add(MapManager.Instance.GetCellIndexByPosition(outerCells[i]));
			}
		}
		StartCoroutine(meteoritFall(meteoriteCount));
		
	}
	
	/// <summary>
	/// Drops count meteorites 0.2 s apart at random ring cells, and a cell may repeat. Only the
	/// first drop plays sound, and each meteorite is removed when its "asteroid" clip ends. With
	/// count 0, only the 0.5 s camera return runs.
	/// </summary>
	private IEnumerator meteoritFall(int count)
	{
		for (int i = 0; i < count;i++)
		{
			// Random.Range with ints excludes the upper bound, so any reachable point can be
			// picked; an empty list throws here.
			position = MapManager.Instance.GetPositionByCellIndex(reachablePoints[Random.Range(0, 
				reachablePoints.Count)]);
			GameObject meteorit = Instantiate(meteorite, 
				position, Quaternion.identity) as GameObject;
			
			Destroy(meteorit, meteorit.animation["asteroid"].length);
			meteorit.animation.wrapMode = WrapMode.Once;
			
			meteorit.audio.volume = GameSettings.SoundVolume;
			if (i == 0)
				meteorit.audio.Play();
			
			yield return new WaitForSeconds(0.2f);
		}
		StartCoroutine(waitAnimationTime(0.5f));
	}	
	
	/// <summary>
	/// Animations start 0.3 s apart, but the camera return is fixed at 3 s no matter how many
	/// robots there are.
	/// </summary>
	private void RobotAnimation()
	{
		StartCoroutine(playRobotAnimations(0.3f));
		StartCoroutine(waitAnimationTime(3));
		
	}
	
	private IEnumerator playRobotAnimations(float delay) {
		for (int i = 0; i < robotAnimations.Count; i++) {
			yield return new WaitForSeconds(delay);
		// Inactive robots are switched on first so their animation can play.
		if(!robotAnimations[i].gameObject.activeSelf) {
				robotAnimations[i].gameObject.SetActive(true);
		}		
		
			robotAnimations[i].animation.Play();
		}
			
	}
	private void Explosion()
	{
		GameObject explosion = Instantiate(this.explosion, position, Quaternion.identity) as GameObject;
		Destroy(explosion, explosion.GetComponent<ParticleSystem>().duration + 1);
		// The return passes true so that possible damage is shown again after ClearPossibleDmg
		// below hides it.
		StartCoroutine(waitAnimationTime(explosion.GetComponent<ParticleSystem>().duration, true));
		
		Point centralPoint = MapManager.Instance.GetCellIndexByPosition(explosion.transform.position);
		Point[] radius1 = MapManager.Instance.GetCellNeighborsIndexes(centralPoint, 1);
		Effects.Instance.PlayUnitEffect(Effects.Instance.DestroyUnit, Random.Range(0, 2));
		
		BaseUnit.flyTime = 0;
		
		BaseObject objectToDamage = null;
		
		for(int i = 0; i < radius1.Length; i++) {
			objectToDamage = MapManager.Instance.GetObjectByCellIndex(radius1[i]);
			
			if (objectToDamage != null) {
				// The ring around the centre takes damageRange; the centre cell takes damageCenter.
				DamageUnit(objectToDamage, damageRange);
			}
		}
		
		objectToDamage  = MapManager.Instance.GetObjectByCellIndex(centralPoint);
		
		if (objectToDamage != null) {
			DamageUnit(objectToDamage, damageCenter);
		}
		
		// The selected unit's damage preview is cleared because health values have just changed.
		Unit selectedUnit = InputManager.Instance.GetSelectedUnit() as Unit;
		if(selectedUnit != null) 
		{
			selectedUnit.ClearPossibleDmg();
		}
		
		// The mine object disappears shortly after the blast becomes visible, at its start delay
		// plus 0.2 s.
		Destroy(exlMine.gameObject,
			explosion.GetComponent<ParticleSystem>().startDelay + 0.2f);
		if (melritec.unity.cosmo.achivements.Achivement.Instance != null) {
             Debug.Log("1");
			melritec.unity.cosmo.achivements.Achivement.Instance.bomb = 1;
            }	
	}
	
	/// <summary>
	/// Applies damage through TakeDamage and, when the target is a Unit or a Building, may record a
	/// loss for its faction in StatisticsManager.
	/// </summary>
	private void DamageUnit(BaseObject obj, int damage)
	{
		Unit damagedUnit = obj as Unit;
		Building building = obj as Building;
		obj.TakeDamage(damage);
		
		if (damagedUnit != null) {
			if (damagedUnit.CurHealth <= damage) {
				StatisticsManager.UnitLost(damagedUnit.factionId);
			}
		}
		
		if (building != null) {
			if (building.CurHealth <= damage) {
				StatisticsManager.BuildingLost(building.factionId);
			}
		}
	}
	
	private void TurnOnLight()
	{
		StartCoroutine(waitAnimationTime(1));
		light_.animation.Play();
	}
	
	private void PlayAnimation()
	{
		StartCoroutine(waitAnimationTime(mushroom.animation.clip.length));
		mushroom.animation.Play();
		// Requires the mushroom to have at least two children; the one at index 1 is switched on.
		mushroom.transform.GetChild(1).gameObject.SetActive(true);
	}
	
	/// <summary>
	/// After the given time, moves the camera to the selected unit and waits 1 s more, then frees
	/// the camera and movement input. When asked, it shows the possible-damage preview on the
	/// selected unit taken as a Unit.
	/// </summary>
	private IEnumerator waitAnimationTime(float time, bool refreshPossibleDmg = false) //function hook for delay between explosion, and camera comeback
	{
	    yield return new WaitForSeconds(time);
		CameraManager.Instance.MoveCamera(InputManager.Instance.GetSelectedUnit().gameObject.transform.position);
	    yield return new WaitForSeconds(1f);
	    //camera free
	    BaseCameraManager.isMoving = false;
        InputManager.Instance.EnableMovingInput = true;        
		
		//show possible dmg
		if(refreshPossibleDmg)
	    {
	        Unit selUnit = InputManager.Instance.GetSelectedUnit() as Unit;
	        selUnit.ShowPossibleDmg();
	    }
	}
}
