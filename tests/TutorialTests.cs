using UnityEngine;
using melritec.unity;
using melritec.unity.cosmo;
using CosmoBattles.Host;
using Xunit;
using static CosmoBattles.Tests.Play;

namespace CosmoBattles.Tests
{
	// The mission tutorial (mission1 on its first level), the menus' GUI tutorial and the battle hints, as the start builds them.
	public class TutorialTests
	{
		[Fact]
		public void MissionTutorialAdvancesOnTheAwaitedActionAndEnds()
		{
			// A new player's first battle: mission 1 on the first level, the squad screen's tips closed.
			FreshStart();
			// OK closes the squad screen's tip, Add adds the selected unit, OK closes the next
			// tip, and Play starts the battle.
			ToChooseUnits();
			Run("click OK");
			Run("click Add");
			Run("click OK");
			Run("click Play");
			Player.Run(8f);
			Unit scout = SceneManager.Instance.factions[0].Units[0];
			Assert.Equal(UnitClassType.Airplane, scout.unitType);
			Assert.Contains("Tap one of your units", Run("show"));
			// No arrow until both opening texts are closed.
			Assert.True(GameObject.Find("MoveArrow(Clone)") == null);
			Run("click OK");
			Run("click OK");
			Assert.NotNull(GameObject.Find("MoveArrow(Clone)"));
			// Only the arrow's cell takes a tap; the step ends when the unit stands on it.
			Run("tap 3 3");
			Assert.Equal(new Point(1, 2), scout.MapPosition);
			Run("tap 4 3");
			Player.Run(2f);
			Assert.Contains("Tap it to shoot", Run("show"));
			Run("click OK");
			Run("tap 7 2");
			Player.Run(5f);
			Assert.Contains("Tap the icon of the selected unit", Run("show"));
			Run("click OK");
			Run("click CaptainCell");
			Assert.NotNull(UnitsInfoScreen.Instance);
			// The next text waits for the info window to close.
			Assert.DoesNotContain("TitleText", Run("show"));
			Run("click Close");
			Assert.Contains("If the captain dies", Run("show"));
			Run("click OK");
			Player.Run(1f);
			Assert.Contains("END OF TURN", Run("show"));
			Run("click OK");
			// End Turn only takes taps once the end-of-turn text is closed.
			Assert.True(InputManager.Instance.bEnd.collider.enabled);
			Run("click EndTurn");
			// Twenty seconds for the enemy turn and the tutorial's end.
			Player.Run(20f);
			Assert.True(Tutorial.Instance == null);
			Assert.True(InputManager.Instance.bEnd.collider.enabled);
			// The shoot step's target dies after the tutorial ended: the shot ends and the mission is won.
			Unit tank = SceneManager.Instance.factions[1].Units[0];
			// One health left, so the tap's single shot kills it.
			tank.TakeDamage(tank.CurHealth - 1);
			Player.Run(2f);
			Tap(tank.MapPosition, 8f);
			// The shot must have released the shared block, or input would stay locked after the
			// win.
			Assert.False(BaseUnit.block);
			Assert.Contains("You Win", Run("show"));
		}

		static void ToChooseUnits()
		{
			Run("click Play");
			Run("click Mission1");
			Run("click Next");
		}

		[Fact]
		public void FinishedGUITutorialStaysFinishedAfterARestartUntilTheReset()
		{
			FreshStart();
			ToChooseUnits();
			Assert.Contains("Tap a unit and then Add", Run("show"));
			Run("click OK");
			Run("click Add");
			// Play alone takes taps once its text is closed.
			Assert.Contains("buttons: OK\n", Run("show").Replace("\r", ""));
			Run("click OK");
			Run("click Play");
			// After Play, both the tutorial state and the first-visit key are saved.
			Assert.Equal(1, PlayerPrefs.GetInt("GUITutorialState"));
			Assert.Equal(1, PlayerPrefs.GetInt("GUITutorialVisit1"));

			PlayerPrefs.Reload();
			// Set on purpose, so that only the saved state can keep the tips away after Boot.
			TutorialGUI.inProgress = true;
			Game.Boot();
			ToChooseUnits();
			Assert.DoesNotContain("TitleText", Run("show"));

			// The main menu's reset (shown in debug builds) brings it back.
			Game.Boot();
			// The reset button is hidden in a normal build, so it is turned on here.
			StartScene.Instance.DeletAllUpgrades.gameObject.SetActive(true);
			Run("click DeleteUpgrades");
			Assert.False(PlayerPrefs.HasKey("GUITutorialVisit0"));
			ToChooseUnits();
			Assert.Contains("Tap a unit and then Add", Run("show"));
		}

		[Fact]
		public void HintWindowPagesThroughTheMissionHintsAndCloses()
		{
			FreshStart();
			LoadBattle(2);
			Run("click ToolTip");
			// Opening the hints sets TT2 to 1.
			Assert.Contains("TipCount: 1/7", Run("show"));
			Assert.Equal(1, PlayerPrefs.GetInt("TT2"));
			Run("click NextTip");
			Assert.Contains("TipTitle: AMMO", Run("show"));
			Run("click PreviousTip");
			// From page 2, two steps back wrap around to the last page.
			Run("click PreviousTip");
			Assert.Contains("TipCount: 7/7", Run("show"));
			Run("click CloseTip");
			Assert.True(ToolTipWindow.Instance == null);
			// Closing the hints gives map input back.
			Assert.True(InputManager.Instance.EnableMovingInput);
		}
	}
}
