/*
 * Writes a plain-text snapshot of the running battle into a StringBuilder and converts map cells
 * to screen points. Append reads the SceneManager, InputManager, BonusManager, Mission and
 * FlagManager singletons in turn, formatting every unit and building through Describe.
 * CellScreenPoint needs both the map manager and the main camera.
 */
using System.Text;
using UnityEngine;
using melritec.unity;
using melritec.unity.cosmo;

namespace Host
{
    // What a player sees of a battle: the round, whose turn it is, the selected unit, and a line
    // for each unit and building.
    public static class BattleView
    {
        public static void Append(StringBuilder sb)
        {
            SceneManager scene = SceneManager.Instance;
            // Without a scene manager or its factions nothing is appended, so outside a battle the
            // builder is left unchanged.
            if (scene == null || scene.factions == null)
                return;
            sb.Append("round: ").Append(scene.RoundId).Append("   turn: ").Append(scene.CurFactionTurn).Append('\n');
            // When there is no InputManager, the selected line reads "none".
            BaseObject selected = InputManager.Instance != null ? InputManager.Instance.GetSelectedUnit() : null;
            sb.Append("selected: ").Append(selected != null ? Describe(selected) : "none").Append('\n');
            foreach (FactionManager faction in scene.factions)
            {
                foreach (Unit unit in faction.Units)
                    if (unit != null)
                        sb.Append("unit ").Append(Describe(unit)).Append('\n');
                foreach (BaseBuilding building in faction.Buildings)
                    if (building != null)
                        sb.Append("building ").Append(Describe(building)).Append('\n');
            }
            // The map's features: bonuses, trigger tiles not yet set off, the flag on the ground.
            foreach (Bonus bonus in BonusManager.BonusObjects)
                sb.Append("bonus cell ").Append(bonus.MapPosition).Append('\n');
            // Only a tile that the mission reports as the active tile of its own cell is listed;
            // every other ActiveButton in the scene is skipped.
            foreach (ActiveButton tile in Object.FindObjectsOfType<ActiveButton>())
                if (Mission.Instance.GetActiveTileInCell(tile.MapPosition) == tile)
                    sb.Append("tile ").Append(tile.tileType).Append(" cell ").Append(tile.MapPosition).Append('\n');
            // The flag gets its own line only while nobody holds it; a held flag shows as "
            // carries flag" in its carrier's line instead.
            if (FlagManager.Instance != null && FlagManager.Instance.UnitWhoPicked == null)
                sb.Append("flag cell ").Append(FlagManager.Instance.MapPosition).Append('\n');
        }

        static string Describe(BaseObject obj)
        {
            Unit unit = obj as Unit;
            // Each optional suffix is an empty string when false, so a locked unit that is not
            // burning ends in "ammo 2 locked". A dead unit never shows the flag.
            if (unit != null)
                return string.Format("{0} {1} {2} cell {3} health {4}/{5} ammo {6}{7}{8}{9}", unit.factionId, unit.unitType, unit.name,
                    unit.MapPosition, unit.CurHealth, unit.health, unit.CurAmmo, unit.LockUnit ? " locked" : "",
                    unit.CaptureFlag != null && !unit.IsDead ? " carries flag" : "", unit.OnFire ? " on fire" : "");
            BaseBuilding building = obj as BaseBuilding;
            if (building != null)
                return string.Format("{0} {1} cell {2} health {3}/{4}{5}", building.factionId, building.name,
                    building.MapPosition, building.CurHealth, building.health, building.OnFire ? " on fire" : "");
            // Any object that is neither a unit nor a building is described by its name alone.
            return obj.name;
        }

        // The screen point of a map cell's centre, or null outside a battle.
        public static Vector3? CellScreenPoint(int i, int j)
        {
            if (BaseMapManager.BaseInstance == null || Camera.main == null)
                return null;
            Vector3 world = BaseMapManager.BaseInstance.GetPositionByCellIndex(new Point(i, j));
            Vector3 screen = Camera.main.WorldToScreenPoint(world);
            // The depth is set to 0, so only the pixel x and y, measured from the bottom-left of
            // the screen, are returned.
            return new Vector3(screen.x, screen.y, 0);
        }
    }
}
