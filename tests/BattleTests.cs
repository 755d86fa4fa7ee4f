/*
 * Each test opens a battle in one of two ways: through Game.Start, PassTutorials and PlayMission1,
 * or through Game.Battle with a mission index (0 for mission 1, 2 for mission 3) and the squad's
 * unit classes. It then plays the battle with the session's text commands: cell x y taps a map
 * cell, tap x y a screen point, click presses a named button and show returns a text dump of
 * units, buildings and HUD. Run advances the frame loop so that moves, shots and camera glides
 * finish before the asserts, which read both the dump and live objects. Each test ends by
 * asserting that Engine.Exceptions is empty.
 */
using System.Linq;
using Host;
using UnityEngine;
using melritec.unity;
using melritec.unity.cosmo;
using Xunit;

namespace Cosmo.Tests
{
    // The battlefield (host/Scenes/BattleBuilder.cs) and the battle's rules: select, move, undo,
    // shoot, return fire, kill reward, reach, line of sight, ammo, the damage preview.
    public class BattleTests
    {
        [Fact]
        public void FromTheSquadScreenMoveUndoMoveAndShootTheScoutUntilItDiesForTheKillReward()
        {
            Session s = Game.Start();
            Game.PassTutorials();
            Game.PlayMission1(s);

            string show = s.Execute("show");
            Assert.Equal("mission1", Application.loadedLevelName);
            // The captain: scout 60/4 with +11 health and +2 ammo; it is selected.
            Assert.Contains("selected: Self Airplane Scout1(Clone) cell (2, 8) health 71/71 ammo 6", show);
            Assert.Contains("unit AI Airplane Scout1_AI cell (2, 3) health 60/60", show);
            Assert.Contains("unit AI GunTuret GunTuret1_AI cell (9, 2)", show);
            Assert.Contains("building AI Building cell (6, 1) health 150/150", show);
            Assert.Contains("GUI/UnitsPanel/UnitView(Clone)/Ammo: X6", show);

            // Off the map: deselect; then select with a tap on the unit's cell.
            s.Execute("tap 5 715");
            Assert.Contains("selected: none", s.Execute("show"));
            s.Execute("cell 2 8");
            Assert.Contains("selected: Self Airplane", s.Execute("show"));

            Unit scout = Game.Self(0);
            // Moving from (2, 8) to (2, 6) spends 2 of the 6 cells, so CurMoveRadius reads 4; Undo
            // puts back both the cell and the 6.
            s.Execute("cell 2 6");
            // Run advances 2 seconds of frames so the move plays out before MapPosition is read;
            // the later Run calls do the same for longer moves and shots.
            s.Run(2f);
            Assert.Equal(new Point(2, 6), scout.MapPosition);
            Assert.Equal(4, scout.CurMoveRadius);
            s.Execute("click Undo");
            Assert.Equal(new Point(2, 8), scout.MapPosition);
            Assert.Equal(6, scout.CurMoveRadius);
            s.Execute("cell 2 6");
            s.Run(2f);
            Assert.Equal(new Point(2, 6), scout.MapPosition);

            Unit enemy = Game.Enemy("Scout1_AI");
            // Money is read before the fight, so the kill reward can be checked as an exact
            // difference.
            int money = GameSettings.Instance.Money;
            // At most 8 rounds; the loop stops as soon as the enemy is gone from
            // factions[1].Units, where it is listed.
            for (int round = 0; round < 8 && SceneManager.Instance.factions[1].Units.Contains(enemy); round++)
            {
                // A new turn starts with no unit selected.
                if (InputManager.Instance.GetSelectedUnit() != scout)
                    Game.TapCell(s, scout.MapPosition);
                // When it cannot shoot, the scout first moves to the reachable cell within its
                // current move radius that lies nearest the enemy by CellsDistance; among equal
                // distances, the first one listed wins.
                if (!InputManager.CanShoot(scout, enemy))
                {
                    Point cell = MapManager.Instance.GetCellNeighborsIndexesReachable(scout.MapPosition, scout.CurMoveRadius, scout.MoveType)
                        .OrderBy(p => MapManager.Instance.CellsDistance(p, enemy.MapPosition)).First();
                    Game.TapCell(s, cell);
                    s.Run(3f);
                }
                // Health and ammo are read before each tap on the enemy, so every round must both
                // hurt it and spend a shot.
                int health = enemy.CurHealth, ammo = scout.CurAmmo;
                Game.TapCell(s, enemy.MapPosition);
                s.Run(4f);
                Assert.True(enemy.CurHealth < health);
                Assert.True(scout.CurAmmo < ammo);
                // The turn is ended only while the enemy lives, so after the kill the money is
                // read before any further AI turn.
                if (SceneManager.Instance.factions[1].Units.Contains(enemy))
                    Game.EndTurn(s);
            }

            Assert.DoesNotContain(enemy, SceneManager.Instance.factions[1].Units);
            Assert.DoesNotContain("Scout1_AI", s.Execute("show"));
            // Index 0 of MissionReward belongs to mission 1; the one kill adds exactly its
            // MoneyForKillerEnemy.
            Assert.Equal(money + MissionsInfo.MissionReward[0].MoneyForKillerEnemy, GameSettings.Instance.Money);
            Assert.Contains("GUI/InfoBar/Money: " + GameSettings.Instance.Money, s.Execute("show"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ACellOutOfReachAndAnEnemyBehindAHillTakeNoTapAndTheEnemyShootsBack()
        {
            Session s = Game.Battle(0, UnitClassType.Airplane);
            Unit scout = Game.Self(0);
            Unit enemy = Game.Enemy("Scout1_AI");

            // (2, 1) is 7 cells away, the scout moves 6.
            s.Execute("cell 2 1");
            s.Run(2f);
            // The scout stays on its start cell.
            Assert.Equal(new Point(2, 8), scout.MapPosition);

            // From (1, 5) the hill on (1, 4) hides the enemy on (2, 3), 3 cells away.
            Assert.Equal(TileType.Unpassable, MapManager.Instance.GetTile(1, 4).tileType);
            s.Execute("cell 1 5");
            s.Run(2f);
            Assert.Equal(new Point(1, 5), scout.MapPosition);
            s.Execute("cell 2 3");
            s.Run(4f);
            // Tapping the hidden enemy neither hurts it nor spends ammo: 60 health and 6 shots
            // stay.
            Assert.Equal(60, enemy.CurHealth);
            Assert.Equal(6, scout.CurAmmo);

            // In the open, 2 cells away: the shot, then the enemy fires back with half damage.
            s.Execute("cell 2 4");
            s.Run(2f);
            s.Execute("cell 2 3");
            // Run(6f) is longer than for a lone shot, which leaves room for the return fire as
            // well.
            s.Run(6f);
            // The shot is checked as a range, 19 to 23 off the enemy's 60, and the return fire as
            // 5 to 8 off the captain's 71, so some spread in damage passes.
            Assert.InRange(enemy.CurHealth, 60 - 23, 60 - 19);
            Assert.Equal(5, scout.CurAmmo);
            Assert.InRange(scout.CurHealth, 71 - 8, 71 - 5);
            Assert.Equal(3, enemy.CurAmmo);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheSelectedUnitsDamageShowsOnEnemiesAndAUnitWithoutAmmoCannotShoot()
        {
            Session s = Game.Battle(0, UnitClassType.Airplane);
            Unit scout = Game.Self(0);
            Unit enemy = Game.Enemy("Scout1_AI");
            // The captain is selected when the battle opens, so the enemy already shows the
            // scout's damage as its possible damage; the off-map tap clears that to 0.
            Assert.Equal(scout.damage, enemy.healthController.possibleDamage);
            s.Execute("tap 5 715");
            Assert.Equal(0, enemy.healthController.possibleDamage);

            // A battle restored with the scout's ammo spent.
            scout.RestoreSavedState(scout.CurHealth, 0, 0, scout.MoveDirection, 0);
            s.Execute("cell 2 8");
            // Selecting the scout without ammo gives the enemy no damage preview.
            Assert.Equal(0, enemy.healthController.possibleDamage);
            s.Execute("cell 2 5");
            s.Run(2f);
            s.Execute("cell 2 3");
            s.Run(4f);
            Assert.Equal(60, enemy.CurHealth);
            // The tap on the enemy on (2, 3) from (2, 5) neither hurts it nor moves the scout.
            Assert.Equal(new Point(2, 5), scout.MapPosition);
            Assert.Empty(Engine.Exceptions);
        }

        // A unit and a building put on the field whose mesh comes after, or under, a child with
        // children of its own: the health bar stands over it.
        [Fact]
        public void HealthBarsStandOverTheirModels()
        {
            Session s = Game.Battle(0, UnitClassType.Airplane);
            GameObject prefab = Assets.EnemyUnits[(int)UnitClassType.Scout][0];
            Transform model = prefab.transform.Find("model");
            // Unity appends a transform given a parent as its last child, so taking model off and
            // putting it back moves it after the prefab's other children.
            model.parent = null;
            model.parent = prefab.transform;
            Unit scout = SceneManager.Instance.factions[1].AddUnit(new Point(0, 0), prefab);

            GameObject shed = new GameObject("Shed");
            // The shed is built inactive and switched on last, so Building's Awake and Start run
            // only once its children, the roof renderer and occupiedTiles are all in place.
            shed.SetActive(false);
            GameObject frame = new GameObject("frame"), door = new GameObject("door");
            frame.transform.parent = shed.transform;
            door.transform.parent = shed.transform;
            GameObject roof = new GameObject("roof");
            roof.transform.parent = frame.transform;
            // The only renderer sits on roof, a grandchild under frame, which is the child that
            // has children of its own.
            roof.AddComponent<MeshRenderer>();
            shed.transform.position = MapManager.Instance.GetPositionByCellIndex(new Point(0, 9));
            Building building = shed.AddComponent<Building>();
            building.occupiedTiles = new[] { MapManager.Instance.GetTile(0, 9).gameObject };
            shed.SetActive(true);
            s.Run(0.5f);
            // Only x is compared, to 2 decimal places; the bar's height above the model is not
            // checked.
            Assert.Equal(scout.transform.position.x, scout.healthBar.transform.position.x, 2);
            Assert.Equal(shed.transform.position.x, building.healthBar.transform.position.x, 2);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AShotBreaksTheUndoOfTheMoveBeforeIt()
        {
            Session s = Game.Battle(0, UnitClassType.Airplane);
            Unit scout = Game.Self(0);
            s.Execute("cell 2 6");
            s.Run(2f);
            s.Execute("cell 2 3");
            s.Run(4f);
            // Ammo going from 6 to 5 confirms that the shot happened before Undo.
            Assert.Equal(5, scout.CurAmmo);
            s.Execute("click Undo");
            // Undo after the shot leaves the scout on (2, 6) instead of taking it back to (2, 8).
            Assert.Equal(new Point(2, 6), scout.MapPosition);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void UndoDoesNotTakeBackTheAIsMove()
        {
            // Mission 3: the AI's heavy tank walks towards the squad and has nothing in range.
            Session s = Game.Battle(2, UnitClassType.Airplane, UnitClassType.MeleeTank);
            Unit heavy = Game.Enemy("Heavy1_AI");
            Assert.Equal(new Point(4, 2), heavy.MapPosition);
            // Ending the turn runs the AI's turn, in which the heavy tank leaves (4, 2).
            Game.EndTurn(s);
            Point moved = heavy.MapPosition;
            Assert.NotEqual(new Point(4, 2), moved);
            s.Execute("click Undo");
            Assert.Equal(moved, heavy.MapPosition);
            Assert.Empty(Engine.Exceptions);
        }

        // The collapsed squad panel shows one unit: a dead one there is not selected by a tap, and
        // a living one swapped in after it does not look dead.
        [Fact]
        public void TheCollapsedSquadPanelShowsTheUnitSwappedInAsItIs()
        {
            Session s = Game.Battle(2, UnitClassType.Airplane, UnitClassType.MeleeTank);
            Unit heavy = Game.Self(1);
            UnitView view = UIController.Instance.MinimizedUnitView;
            s.Execute("click Maximize");
            s.Run(1f);
            s.Execute("cell 5 8");
            // Selecting the heavy tank on (5, 8) puts it into the collapsed view.
            Assert.Same(heavy, view.UnitReference);
            Game.Kill(heavy);
            s.Run(1f);
            // The off-map tap clears the selection first, so the null below shows that the click
            // on the dead unit's view selected nothing.
            s.Execute("tap 5 715");
            s.Execute("click MinimizedUnitView");
            Assert.Null(InputManager.Instance.GetSelectedUnit());

            s.Execute("cell 2 8");
            // The captain selected on (2, 8) replaces the dead tank in the same view, with no
            // death state or icon carried over.
            Assert.Same(Game.Self(0), view.UnitReference);
            Assert.False(view.IsDeath);
            Assert.False(view.DeathIcon.gameObject.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        // SetTarget glides the camera, at its height, over the target's x and z.
        [Fact]
        public void TheCameraGlidesToItsTarget()
        {
            Session s = Game.Battle(0, UnitClassType.Airplane);
            Vector3 start = CameraManager.Instance.transform.position;
            GameObject target = new GameObject("Target");
            // The target lies 2 units along x from the camera at ground height, so only x should
            // change.
            target.transform.position = new Vector3(start.x + 2f, 0f, start.z);
            CameraManager.Instance.SetTarget(target);
            // Twelve seconds of frames leave the glide ample time to end.
            s.Run(12f);
            Vector3 end = CameraManager.Instance.transform.position;
            // x must land within 0.01 of start.x + 2; y and z must match the start to 3 decimal
            // places.
            Assert.InRange(end.x, start.x + 1.99f, start.x + 2.01f);
            Assert.Equal(start.y, end.y, 3);
            Assert.Equal(start.z, end.z, 3);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
