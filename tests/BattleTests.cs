using System.Linq;
using UnityEngine;
using melritec.unity;
using melritec.unity.cosmo;
using Xunit;
using static CosmoBattles.Tests.Play;

namespace CosmoBattles.Tests
{
	// A battle as the start builds it (mission2: a Fighter captain and a MeleeTank against a MeleeTank, a Fighter,
	// an artillery unit and a support unit), played through the game's own classes with taps on map cells.
	public class BattleTests
	{
		static readonly Point Goal = new Point(4, 3);

		// Boots on a fresh PlayerPrefs file, loads mission2 with the chosen squad and waits for the player's turn.
		static Unit StartBattle()
		{
			FreshStart();
			Unit captain = LoadBattle(2);
			// Input is off during the enemy turn, so this shows the battle waits for the player.
			Assert.True(InputManager.Instance.EnableMovingInput);
			Assert.Equal(UnitClassType.Fighter, captain.unitType);
			return captain;
		}

		static Unit EnemyAt(int x, int y)
		{
			return (Unit)MapManager.Instance.GetObjectByCellIndex(new Point(x, y));
		}

		[Fact]
		public void SelectedUnitMovesToTheTappedCellAndShootsAnEnemy()
		{
			Unit fighter = StartBattle();
			// The captain is selected at the start; a tap on the other unit selects it, a tap on the captain takes it back.
			Run("tap 1 4");
			Assert.Same(SceneManager.Instance.factions[0].Units[1], InputManager.Instance.GetSelectedUnit());
			Run("tap 1 2");
			Assert.Same(fighter, InputManager.Instance.GetSelectedUnit());

			Run("tap 4 3");
			Player.Run(2f);
			Assert.Equal(Goal, fighter.MapPosition);
			// The unit, the cell table and the transform must agree on the cell, or later taps
			// find the wrong object.
			Assert.Same(fighter, MapManager.Instance.GetObjectByCellIndex(Goal));
			Assert.Equal(Goal, MapManager.Instance.GetCellIndexByPosition(fighter.transform.position));
			// The move spends part of the radius; the next round refills it.
			Assert.True(fighter.CurMoveRadius < fighter.moveRadius);

			// The enemy MeleeTank at (7,2) is in the Fighter's range and cannot fire back from there.
			Unit tank = EnemyAt(7, 2);
			int health = tank.CurHealth, ammo = fighter.CurAmmo;
			Run("tap 7 2");
			Player.Run(5f);
			// spread is a tenth of damage by integer division: damage 45 allows 41 to 49.
			int lost = health - tank.CurHealth, spread = fighter.damage / 10;
			Assert.InRange(lost, fighter.damage - spread, fighter.damage + spread);
			Assert.Equal(ammo - 1, fighter.CurAmmo);
			Assert.True(InputManager.Instance.EnableMovingInput);
		}

		[Fact]
		public void DraggingTheMapPansTheCameraAndItsBackdrops()
		{
			StartBattle();
			CameraManager cameraManager = Camera.main.GetComponent<CameraManager>();
			Vector3 at = Camera.main.transform.position;
			Run("drag Tile_2_2 Tile_6_5");
			Assert.NotEqual(at.x, Camera.main.transform.position.x);
			Material big = cameraManager.backBig.material;
			Assert.NotEqual(0f, big.mainTextureOffset.x);
			// The backdrops scroll on the one material of their own that the first pan made.
			Run("drag Tile_6_5 Tile_2_2");
			Assert.Same(big, cameraManager.backBig.material);
		}

		[Fact]
		public void EndTurnLetsTheEnemyActAndStartsRoundTwo()
		{
			Unit fighter = StartBattle();
			var before = SceneManager.Instance.factions[1].Units.ToDictionary(u => u, u => u.MapPosition);
			int squadHealth = SceneManager.Instance.factions[0].Units.Sum(u => u.CurHealth);

			Run("click EndTurn");
			Assert.False(InputManager.Instance.EnableMovingInput);
			// Waits at most 60 s and stops as soon as round 2 takes input.
			for (int i = 0; i < 60 && !(SceneManager.Instance.RoundId == 2 && InputManager.Instance.EnableMovingInput); i++)
				Player.Run(1f);
			Player.Run(2f);

			Assert.Equal(2, SceneManager.Instance.RoundId);
			Assert.True(InputManager.Instance.EnableMovingInput);
			// A unit destroyed in the enemy turn compares equal to null and is skipped.
			bool moved = before.Any(e => e.Key != null && e.Key.MapPosition != e.Value);
			bool hurt = SceneManager.Instance.factions[0].Units.Sum(u => u.CurHealth) < squadHealth;
			// Either one is enough, as what the enemy does is not fixed.
			Assert.True(moved || hurt);

			// The player's units are ready again: the captain is selected and walks.
			Assert.Equal(fighter.moveRadius, fighter.CurMoveRadius);
			Assert.Same(fighter, InputManager.Instance.GetSelectedUnit());
			Point goal = new Point(2, 2);
			// The first map tap after a button click only clears UIButtonClick.GUIClicked (InputManager.processMouseClick).
			Run("tap 2 2");
			// The second tap is sent only if the first was swallowed, so a move is never asked for
			// twice.
			if (fighter.MapPosition != goal)
				Run("tap 2 2");
			Player.Run(2f);
			Assert.Equal(goal, fighter.MapPosition);
		}
	}
}
