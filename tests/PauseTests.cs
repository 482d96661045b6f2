using System.Linq;
using UnityEngine;
using melritec.unity.cosmo;
using Xunit;
using static CosmoBattles.Tests.Play;

namespace CosmoBattles.Tests
{
	// The Pause button in mission2 as the start builds it.
	public class PauseTests
	{
		static string State()
		{
			// Round number followed by every unit's cell, health and ammo. Equal strings before
			// and after mean the pause changed nothing in the battle.
			return SceneManager.Instance.RoundId + " " + string.Join(" ", SceneManager.Instance.factions.SelectMany(f => f.Units).Select(u => u.MapPosition + ":" + u.CurHealth + ":" + u.CurAmmo));
		}

		[Fact]
		public void PauseThenContinueLeavesTheBattleAndRestartGivesRoundOne()
		{
			StartMission(2, MissionDifficulty.Easy, MissionState.OneStar);
			EndTurn();
			Assert.True(GameSettings.Instance.IsSavedGameState);
			string before = State();

			// While the window is open a tap on the map does nothing; Continue closes it and the turn goes on.
			Run("click Pause");
			Assert.Contains("MissionName: Patrol", Run("show"));
			Assert.False(InputManager.Instance.EnableMovingInput);
			// A tap while the window is open. The comparison after Continue shows it moved nobody.
			Run("tap 2 2");
			Run("click Continue");
			Assert.True(PauseScreen.Instance == null);
			Assert.True(InputManager.Instance.EnableMovingInput);
			Assert.Equal(before, State());

			Run("click Pause");
			Run("click Restart");
			// Restart reloads the mission. Eight seconds bring it to the player's first turn.
			Player.Run(8f);
			Assert.Equal(1, SceneManager.Instance.RoundId);
			Assert.False(GameSettings.Instance.IsSavedGameState);
		}
	}
}
