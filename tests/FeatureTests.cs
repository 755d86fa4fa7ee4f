/*
 * Each test opens a battle with Game.Battle on a mission from BattleFeatures, or on mission index
 * 0 or 2, and sets up what it needs directly on live objects: a bonus's content, a unit's saved
 * state or cell, a building's health. It then plays the battle with cell taps, EndTurn and Run.
 * Outcomes are read from the units, BonusManager, MapManager, Mission, FlagManager and the
 * factions' buildings as well as from the show dump. Units and buildings are mostly brought down
 * with TakeDamage after BaseUnit.flyTime is set to 0, and each test ends with Engine.Exceptions
 * empty.
 */
using System.Linq;
using Host;
using UnityEngine;
using melritec.unity;
using melritec.unity.cosmo;
using Xunit;

namespace Cosmo.Tests
{
    // The map's features (host/Scenes/BattleFeatures.cs): bonuses, trigger tiles, the flag and
    // the buildings, and the rules they rest on.
    public class FeatureTests
    {
        [Fact]
        public void AUnitPassingOverABonusPicksItUpAndAnotherComesThreeTurnsLater()
        {
            Session s = Game.Battle(BattleFeatures.BonusMission, UnitClassType.Airplane);
            Unit scout = Game.Self(0);
            // The bonus on (2, 5) lies on the scout's path from (2, 8) to (2, 4).
            Bonus bonus = BonusManager.BonusObjects.First(b => b.MapPosition == new Point(2, 5));
            // Its hidden content is set to Nitro, so the pickup's effect is known in advance.
            bonus.HideBonus = BonusInfoParam.Nitro;
            Assert.Contains("bonus cell (2, 5)", s.Execute("show"));

            // On the way from (2, 8) to (2, 4): the effect's name pops up over the scout.
            s.Execute("cell 2 4");
            // Polls in 0.2 s steps, at most 20 of them (4 s), and stops as soon as the bonus
            // leaves BonusObjects, so the popup is read while it shows.
            for (int i = 0; i < 20 && BonusManager.BonusObjects.Contains(bonus); i++)
                s.Run(0.2f);
            string show = s.Execute("show");
            Assert.Contains("HitText(Clone)/Label: Nitro", show);
            Assert.DoesNotContain("bonus cell (2, 5)", show);
            // The pickup also frees the cell's misc slot on the map.
            Assert.False(MapManager.Instance.GetMiscBusy(new Point(2, 5)));
            // Nitro raises the move radius from 6 to 7.
            Assert.Equal(7, scout.moveRadius);
            s.Run(2f);
            Assert.Equal(new Point(2, 4), scout.MapPosition);

            // The nitro lasts one move. The spawn controller counts the turns the player ends;
            // the scout keeps away from the AI meanwhile.
            BaseSpawnController spawn = bonus.Spawn;
            // From (2, 4) to (2, 7): this move uses up the nitro, and the radius falls back to 6.
            s.Execute("cell 2 7");
            s.Run(3f);
            Assert.Equal(6, scout.moveRadius);
            Game.EndTurn(s);
            // The first tap selects the scout on (2, 7); the second moves it to (1, 9).
            s.Execute("cell 2 7");
            s.Execute("cell 1 9");
            s.Run(3f);
            Game.EndTurn(s);
            // Two ended turns after the pickup leave CurrentDelay at 2 and no bonus under its
            // control; the third brings the delay to 0 with a new bonus listed and shown.
            Assert.Equal(2, spawn.CurrentDelay);
            Assert.True(spawn.ControlledBonus == null);
            Game.EndTurn(s);
            Assert.Equal(0, spawn.CurrentDelay);
            Assert.Contains((Bonus)spawn.ControlledBonus, BonusManager.BonusObjects);
            Assert.Contains("bonus cell " + spawn.ControlledBonus.MapPosition, s.Execute("show"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ABonusBoughtInTheUnitInfoWindowIsPaidAndTheNextCostsTwice()
        {
            Session s = Game.Battle(0, UnitClassType.Airplane);
            Unit scout = Game.Self(0);
            // The selected unit tapped again: its info window, where the scout at full health
            // and ammo cannot buy Heal or Reload; Explosion costs half again.
            s.Execute("cell 2 8");
            string show = s.Execute("show");
            Assert.Contains("UnitInfoWindow(Clone)/BonusNitro/Cost: 50", show);
            Assert.Contains("UnitInfoWindow(Clone)/BonusExplosion/Cost: 75", show);
            Assert.DoesNotContain("BonusHeal/Cost", show);
            Assert.DoesNotContain("BonusReload/Cost", show);

            s.Execute("click BonusNitro");
            show = s.Execute("show");
            // Buying closes the info window.
            Assert.DoesNotContain("UnitInfoWindow", show);
            // The 50 paid leaves 950, so the battle opened with 1000.
            Assert.Contains("GUI/InfoBar/Money: 950", show);
            Assert.Equal(7, scout.moveRadius);

            // Tapping the selected scout again reopens the window.
            s.Execute("cell 2 8");
            show = s.Execute("show");
            // After one purchase both prices have doubled, Explosion's too, though it was not
            // bought: 50 to 100 and 75 to 150.
            Assert.Contains("UnitInfoWindow(Clone)/BonusNitro/Cost: 100", show);
            Assert.Contains("UnitInfoWindow(Clone)/BonusExplosion/Cost: 150", show);
            Assert.Empty(Engine.Exceptions);
        }

        // Each bonus effect, on the heavy tank (not the captain) with 50 of 110 health, 1 of 3
        // ammo and on fire, beside the captain scout with 30 of 71 health and 2 of 6 ammo,
        // against the AI's four units of mission 3 with their ammo and health.
        [Theory]
        [InlineData(BonusInfoParam.Heal, "heavy 110 a1 d40 s1 m3 | scout 30 a2 m6 | ai 4 a13 h340")]
        [InlineData(BonusInfoParam.Reload, "heavy 50 a3 d40 s1 m3 fire | scout 30 a2 m6 | ai 4 a13 h340")]
        [InlineData(BonusInfoParam.Nitro, "heavy 50 a1 d40 s1 m4 fire | scout 30 a2 m6 | ai 4 a13 h340")]
        [InlineData(BonusInfoParam.Sniper, "heavy 50 a1 d40 s2 m3 fire | scout 30 a2 m6 | ai 4 a13 h340")]
        [InlineData(BonusInfoParam.DoubleDamage, "heavy 50 a1 d80 s1 m3 fire | scout 30 a2 m6 | ai 4 a13 h340")]
        [InlineData(BonusInfoParam.Explosion, "heavy 50 a1 d40 s1 m3 fire | scout 30 a2 m6 | ai 3 a7 h250")]
        [InlineData(BonusInfoParam.Damage, "heavy 0 a0 d40 s1 m3 | scout 30 a2 m6 | ai 4 a13 h340")]
        [InlineData(BonusInfoParam.Armageddon, "heavy 0 a0 d40 s1 m3 | scout 30 a2 m6 | ai 4 a13 h170")]
        [InlineData(BonusInfoParam.Haste, "heavy 50 a1 d40 s1 m4 fire | scout 30 a2 m7 | ai 4 a13 h340")]
        [InlineData(BonusInfoParam.Recharge, "heavy 50 a3 d40 s1 m3 fire | scout 30 a6 m6 | ai 4 a13 h340")]
        [InlineData(BonusInfoParam.Repair, "heavy 110 a1 d40 s1 m3 | scout 71 a2 m6 | ai 4 a13 h340")]
        [InlineData(BonusInfoParam.Suicide, "heavy 0 a0 d40 s1 m3 | scout 30 a2 m6 | ai 4 a13 h340")]
        [InlineData(BonusInfoParam.Disarm, "heavy 50 a1 d40 s1 m3 fire | scout 30 a2 m6 | ai 4 a10 h340")]
        public void EachBonusEffect(BonusInfoParam effect, string expected)
        {
            Session s = Game.Battle(2, UnitClassType.Airplane, UnitClassType.MeleeTank);
            Unit scout = Game.Self(0), heavy = Game.Self(1);
            // The second argument is the ammo; the last, 1 for the heavy tank, leaves it burning,
            // which the expected rows write as fire.
            scout.RestoreSavedState(30, 2, 0, scout.MoveDirection, 0);
            heavy.RestoreSavedState(50, 1, 0, heavy.MoveDirection, 1);
            // The effect is given to the heavy tank directly, with no pickup.
            heavy.GetBonusEffect(effect);
            // Six seconds let the effect's animations and any damage play out.
            s.Run(6f);
            FactionManager ai = SceneManager.Instance.factions[(int)Faction.AI];
            // The fields are the tank's health, ammo (a), damage (d), shoot radius (s), move
            // radius (m) and fire while alive; then the scout's health, ammo and move radius; then
            // the AI's living units and the sums of ammo and health over all its units. For
            // example, Explosion leaves 3 of 4 alive with 250 of 340 health, and Armageddon halves
            // 340 to 170 while also taking the tank to 0.
            string state = string.Format("heavy {0} a{1} d{2} s{3} m{4}{5} | scout {6} a{7} m{8} | ai {9} a{10} h{11}",
                heavy.CurHealth, heavy.CurAmmo, heavy.damage, heavy.shootRadius, heavy.moveRadius, heavy.OnFire && !heavy.IsDead ? " fire" : "",
                scout.CurHealth, scout.CurAmmo, scout.moveRadius, ai.AliveUnitsCount, ai.Units.Sum(u => u.CurAmmo), ai.Units.Sum(u => u.CurHealth));
            Assert.Equal(expected, state);
            Assert.Empty(Engine.Exceptions);
        }

        // The scout steps on each of mission 2's trigger tiles: once only, the effect shows
        // (the mine's blast hurts it), and the camera comes back with the input.
        [Theory]
        [InlineData(ActiveButton.ActiveTileType.explosion, "MineBlast(Clone)", 31)]
        [InlineData(ActiveButton.ActiveTileType.meteorite, "Meteorite(Clone)", 71)]
        [InlineData(ActiveButton.ActiveTileType.vulcano, "Lava", 71)]
        [InlineData(ActiveButton.ActiveTileType.robotAnimation, "Robot2", 71)]
        [InlineData(ActiveButton.ActiveTileType.playAnimation, "Spores", 71)]
        [InlineData(ActiveButton.ActiveTileType.turnOnLight, "Crystal", 71)]
        [InlineData(ActiveButton.ActiveTileType.changeTile, "Rim_6_9", 71)]
        public void ATriggerTileSetsOffItsEffectOnce(ActiveButton.ActiveTileType type, string effect, int health)
        {
            Session s = Game.Battle(BattleFeatures.BonusMission, UnitClassType.Airplane);
            Unit scout = Game.Self(0);
            // TileCells is indexed by the enum value, which gives each trigger type its cell.
            Point cell = BattleFeatures.TileCells[(int)type];
            Assert.Contains("tile " + type + " cell " + cell, s.Execute("show"));
            Game.TapCell(s, cell);
            // The tap moves the scout onto the tile; polling up to 30 steps of 0.2 s (6 s) stops
            // once a tile counts as used.
            for (int i = 0; i < 30 && Mission.Instance.UsedActiveTiles.Count == 0; i++)
                s.Run(0.2f);
            // Exactly one tile is used: the one stepped on.
            Assert.Equal(new Point[] { cell }, Mission.Instance.UsedActiveTiles.Select(t => t.MapPosition));

            s.Run(2f);
            GameObject shown = Session.Find(effect);
            Assert.NotNull(shown);
            // The effect object either has no Animation or is playing it.
            Assert.True(shown.animation == null || shown.animation.isPlaying);
            // Only the mine hurts: 71 − 40 = 31; every other row keeps the captain's 71.
            Assert.Equal(health, scout.CurHealth);
            // Only changeTile turns the second floor cell into a hole.
            Assert.Equal(type == ActiveButton.ActiveTileType.changeTile ? ObstacleType.Hole : ObstacleType.None,
                MapManager.Instance.GetCellObstacleType(BattleFeatures.FloorCells[1]));

            // Six more seconds on, input is back, and the tile is gone from Mission and from the
            // dump, so it cannot fire again.
            s.Run(6f);
            Assert.True(InputManager.Instance.EnableMovingInput);
            Assert.Null(Mission.Instance.GetActiveTileInCell(cell));
            Assert.DoesNotContain("tile " + type, s.Execute("show"));
            Assert.Empty(Engine.Exceptions);
        }

        // The collapsing floor's 500 destroys what stands on it: here the AI's scout, put on the
        // floor before the player's scout steps on the floor's trigger.
        [Fact]
        public void TheCollapsingFloorDestroysTheUnitStandingOnIt()
        {
            Session s = Game.Battle(BattleFeatures.BonusMission, UnitClassType.Airplane);
            Unit enemy = Game.Enemy("Scout1_AI");
            // The enemy is moved onto the first floor cell by its transform and then handed to
            // MapManager.MoveObject.
            enemy.transform.position = MapManager.Instance.GetPositionByCellIndex(BattleFeatures.FloorCells[0], true);
            MapManager.Instance.MoveObject(enemy);

            // The tap sends the player's scout to the changeTile trigger, which sets off the
            // floor.
            Game.TapCell(s, BattleFeatures.TileCells[(int)ActiveButton.ActiveTileType.changeTile]);
            s.Run(8f);
            Assert.True(enemy.IsDead);
            // The player's scout keeps its 71: the collapse reaches only what stands on the floor.
            Assert.Equal(71, Game.Self(0).CurHealth);
            Assert.DoesNotContain("Scout1_AI", s.Execute("show"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheFlagIsCarriedByTheUnitThatStepsOnItAndDroppedWhereItDies()
        {
            // Squad order follows the arguments, so Self(1) is the scout; it is not the captain
            // and has plain scout stats, 60 health and 4 ammo.
            Session s = Game.Battle(BattleFeatures.FlagMission, UnitClassType.MeleeTank, UnitClassType.Airplane, UnitClassType.Fighter);
            Unit scout = Game.Self(1);
            FlagManager flag = FlagManager.Instance;
            Assert.Contains("flag cell (6, 6)", s.Execute("show"));
            // The first respawn point tied to the flag stays off until the flag is taken.
            Assert.False(flag.RespPointToActive[0].enabled);

            // The scout on (5, 8) is selected, then moved onto the flag on (6, 6).
            s.Execute("cell 5 8");
            s.Execute("cell 6 6");
            s.Run(3f);
            string show = s.Execute("show");
            Assert.Contains("unit Self Airplane Scout1(Clone) cell (6, 6) health 60/60 ammo 4 carries flag", show);
            Assert.DoesNotContain("flag cell", show);
            Assert.True(flag.RespPointToActive[0].enabled);

            s.Execute("cell 7 5");
            s.Run(3f);
            // The flag travels with its carrier to (7, 5).
            Assert.Equal(new Point(7, 5), MapManager.Instance.GetCellIndexByPosition(flag.transform.position));

            // A lethal hit: the flag stays on the scout's cell, to be taken again.
            BaseUnit.flyTime = 0f;
            scout.TakeDamage(scout.CurHealth);
            s.Run(1f);
            show = s.Execute("show");
            // The dead scout stays listed with 0/60 health and 0 ammo, and no longer carries the
            // flag.
            Assert.Contains("unit Self Airplane Scout1(Clone) cell (7, 5) health 0/60 ammo 0", show);
            Assert.Contains("flag cell (7, 5)", show);
            // The cell's misc type is Flag again, which lets another unit pick it up.
            Assert.Equal(MiscType.Flag, MapManager.Instance.GetMiscType(new Point(7, 5)));
            // The fighter on (8, 8) is selected and moved onto (7, 5); it takes the flag with
            // 90/90 health and 3 ammo.
            s.Execute("cell 8 8");
            s.Execute("cell 7 5");
            s.Run(3f);
            Assert.Contains("unit Self Fighter Fighter1(Clone) cell (7, 5) health 90/90 ammo 3 carries flag", s.Execute("show"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheDamagedCubeHurtsItsCarrierAtTheStartOfEachTurn()
        {
            Session s = Game.Battle(BattleFeatures.CubeMission, UnitClassType.Airplane, UnitClassType.MeleeTank,
                UnitClassType.RangeTank, UnitClassType.Fighter, UnitClassType.Arta);
            Unit scout = Game.Self(0);
            FlagManager cube = FlagManager.Instance;
            s.Execute("cell 6 6");
            s.Run(3f);
            // Stepping on (6, 6) makes the scout hold the cube and parents the cube under it.
            Assert.Same(cube.gameObject, scout.CaptureFlag);
            Assert.Same(scout.transform, cube.transform.parent);

            int health = scout.CurHealth;
            // The player's next round is started directly as a coroutine on SceneManager rather
            // than through EndTurn.
            SceneManager.Instance.StartCoroutine(SceneManager.Instance.StartNextRound(Faction.Self));
            s.Run(1f);
            // One second in, the cube's dissect animation plays; two seconds later the scout has
            // lost exactly IncomingDamage.
            Assert.True(cube.GetComponentInChildren<Animation>().IsPlaying("Tesseract_dissect"));
            s.Run(2f);
            Assert.Equal(health - cube.IncomingDamage, scout.CurHealth);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheEnergyStationsShieldHoldsAUnitAndBlocksItsCellsUntilTheStationFalls()
        {
            Session s = Game.Battle(BattleFeatures.FlagMission, UnitClassType.MeleeTank, UnitClassType.Airplane, UnitClassType.Fighter);
            // Self(3), a range tank not in the squad list, is the unit the shield holds on (10,
            // 8).
            Unit shielded = Game.Self(3);
            Building station = (Building)SceneManager.Instance.factions[(int)Faction.AI].Buildings.First(b => b.name == "EnergyStation");
            string show = s.Execute("show");
            Assert.Contains("unit Self RangeTank Range1(Clone) cell (10, 8) health 80/80 ammo 3 locked", show);
            Assert.Contains("building AI EnergyStation cell (11, 4) health 60/60", show);
            // The neighbouring cell (9, 8) is a Hill while the shield object Shield_9_8 stands
            // there.
            Assert.Equal(ObstacleType.Hill, MapManager.Instance.GetCellObstacleType(new Point(9, 8)));
            Assert.NotNull(Session.Find("Shield_9_8"));

            // The shielded unit and its icon in the HUD take no tap; the fighter cannot enter the
            // shield.
            s.Execute("cell 10 8");
            Assert.NotSame(shielded, InputManager.Instance.GetSelectedUnit());
            // GetCellView(3) is the held unit's HUD icon; its collider is off.
            Assert.False(UIController.Instance.GetCellView(3).collider.enabled);
            Unit fighter = Game.Self(2);
            Assert.False(InputManager.CanReach(fighter, new Point(9, 8)));

            BaseUnit.flyTime = 0f;
            // 100 damage is more than the station's 60 health.
            station.TakeDamage(100);
            s.Run(4f);
            show = s.Execute("show");
            Assert.DoesNotContain("EnergyStation", show);
            // The line now ends right after the ammo, so locked is gone.
            Assert.Contains("unit Self RangeTank Range1(Clone) cell (10, 8) health 80/80 ammo 3\n", show);
            Assert.Null(Session.Find("Shield_9_8"));
            // With the shield gone, the fighter can reach (9, 8), and the icon takes taps again.
            Assert.True(InputManager.CanReach(fighter, new Point(9, 8)));
            Assert.True(UIController.Instance.GetCellView(3).collider.enabled);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheHostageBuildingsFallFreesTheLockedUnit()
        {
            Session s = Game.Battle(BattleFeatures.HostageMission, UnitClassType.Airplane, UnitClassType.MeleeTank,
                UnitClassType.RangeTank, UnitClassType.Fighter);
            // Self(4), a heavy tank locked on (11, 4), is the unit the prison holds.
            Unit hostage = Game.Self(4);
            Assert.Contains("unit Self MeleeTank Heavy1(Clone) cell (11, 4) health 110/110 ammo 3 locked", s.Execute("show"));
            s.Execute("cell 11 4");
            Assert.NotSame(hostage, InputManager.Instance.GetSelectedUnit());
            // A second held unit, its icon greyed: freed with its own icon.
            Game.Self(0).LockUnit = true;
            UIController.Instance.UnitIsLocked(UIController.Instance.GetCellView(0), Game.Self(0));

            BaseUnit.flyTime = 0f;
            // 100 damage to the Prison building; four seconds later it is gone from the dump.
            SceneManager.Instance.factions[(int)Faction.AI].Buildings.First(b => b.name == "Prison").TakeDamage(100);
            s.Run(4f);
            string show = s.Execute("show");
            Assert.DoesNotContain("Prison", show);
            Assert.Contains("unit Self MeleeTank Heavy1(Clone) cell (11, 4) health 110/110 ammo 3\n", show);
            // The captain's icon, greyed above, takes taps again after the fall.
            Assert.True(UIController.Instance.GetCellView(0).collider.enabled);
            s.Execute("cell 11 4");
            // The freed heavy tank can now be selected.
            Assert.Same(hostage, InputManager.Instance.GetSelectedUnit());

            // With no unit held any more, the fallen prison leaves the scene all the same.
            s = Game.Battle(BattleFeatures.HostageMission, UnitClassType.Airplane, UnitClassType.MeleeTank,
                UnitClassType.RangeTank, UnitClassType.Fighter);
            // The held unit is let go before the prison falls.
            Game.Self(4).LockUnit = false;
            SceneManager.Instance.factions[(int)Faction.AI].Buildings.First(b => b.name == "Prison").TakeDamage(100);
            s.Run(4f);
            Assert.Null(Session.Find("Prison"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheRadioStationsRespawnPointsCallReinforcementsUntilItFalls()
        {
            Session s = Game.Battle(BattleFeatures.RadioMission, UnitClassType.Airplane, UnitClassType.MeleeTank,
                UnitClassType.RangeTank, UnitClassType.Fighter, UnitClassType.Arta);
            Building radio = (Building)SceneManager.Instance.factions[(int)Faction.AI].Buildings.First(b => b.name == "RadioStation");
            // The first AI turn brings two scouts out at (3, 0) and (5, 0).
            Game.EndTurn(s);
            string show = s.Execute("show");
            Assert.Contains("unit AI Airplane Scout2_AI(Clone) cell (3, 0)", show);
            Assert.Contains("unit AI Airplane Scout2_AI(Clone) cell (5, 0)", show);

            // Fallen, it stops them: the AI's next turn drops them.
            BaseUnit.flyTime = 0f;
            radio.TakeDamage(200);
            s.Run(2f);
            // Every respawn point of the station is set to Never once it falls.
            Assert.All(radio.respownPoints, p => Assert.Equal(SpawnCondition.Never, p.spawnCondition));
            Game.EndTurn(s);
            // After the next turn, none of its points remain in SceneManager.RespawnPoints.
            Assert.Empty(SceneManager.Instance.RespawnPoints.Intersect(radio.respownPoints));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ABurningBuildingLosesHealthEachRoundUntilItFallsFromTheMap()
        {
            Session s = Game.Battle(0, UnitClassType.Airplane);
            Building building = (Building)SceneManager.Instance.factions[(int)Faction.AI].Buildings[0];
            // A restored battle with the building burning.
            building.RestoreSavedState(9, 1);
            Assert.Contains("building AI Building cell (6, 1) health 9/150 on fire", s.Execute("show"));
            Game.EndTurn(s);
            // One round of fire takes 4 or 5 of the 9.
            Assert.InRange(building.CurHealth, 4, 5);
            Game.EndTurn(s);
            // The next round brings it down and off the dump.
            Assert.DoesNotContain("building AI Building", s.Execute("show"));
            // Cell (7, 1), beside the building's listed cell (6, 1), holds no object afterwards.
            Assert.Null(MapManager.Instance.GetObjectByCellIndex(new Point(7, 1)));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
