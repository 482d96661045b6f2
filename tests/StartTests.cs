using UnityEngine;
using melritec.unity;
using melritec.unity.cosmo;
using CosmoBattles.Host;
using Xunit;
using static CosmoBattles.Tests.Play;

namespace CosmoBattles.Tests
{
	// The start as a player meets it: a fresh PlayerPrefs file, Game.Boot() (StartScene), then typed commands.
	public class StartTests
	{
		[Fact]
		public void MainMenuShowsItsButtonsAndPlayLoadsSelectMission()
		{
			FreshStart();
			string screen = Run("show");
			Assert.Equal("StartScene", Application.loadedLevelName);
			string buttons = screen.Substring(screen.IndexOf("buttons:"));
			foreach (string b in new string[] { "Play", "Achievements", "Settings", "Help", "Exit", "Buy" })
				Assert.Contains(" " + b, buttons);
			// A fresh prefs file holds no saved battle, so Continue is hidden.
			Assert.DoesNotContain("Continue", buttons);
			Assert.DoesNotContain("GiveMoney", buttons);

			Run("click Play");
			Assert.Equal("SelectMission", Application.loadedLevelName);
		}

		[Fact]
		public void OptionsVolumeAndLanguageSurviveARestart()
		{
			FreshStart();
			Run("click Settings");
			Assert.NotNull(OptionsWindows.Instance);
			Run("slide MusicSlider 0.3");
			// Compared to three decimals, as a slider value need not be exact.
			Assert.Equal(0.3f, GameSettings.soundVolume, 3);
			Run("click russian");
			// Switching the language keeps the scene and leaves the Options window open.
			Assert.Equal("StartScene", Application.loadedLevelName);
			Assert.NotNull(OptionsWindows.Instance);
			Run("click Close");
			Assert.True(OptionsWindows.Instance == null);

			// A restart on the same PlayerPrefs file: GameSettings wakes again from what was saved.
			PlayerPrefs.Reload();
			// Zeroed so the assert below proves that Boot read the volume back from the prefs.
			GameSettings.soundVolume = 0;
			Game.Boot();
			Assert.Equal(0.3f, GameSettings.soundVolume, 3);
			Assert.Equal((int)LocalizationManager.Languages.russian, LocalizationManager.CurrentLanguage);
		}

		// The phone vibrates when the box is turned on, and on a hit on the player's unit only while the box is on
		// (a new Options window shows the box off: a second click turns it off).
		[Fact]
		public void VibrationBoxVibratesOnHitsOnlyWhileOn()
		{
			FreshStart();
			foreach (int clicks in new[] { 1, 2 })
			{
				// A new StartScene on each pass gives a new Options window, with the box shown
				// off.
				Player.LoadSceneNow("StartScene");
				Player.Run(1f);
				Run("click Settings");
				int before = Handheld.vibrations;
				for (int i = 0; i < clicks; i++)
					Run("click Vibration");
				Assert.Contains("check box Vibration: Vibration" + (clicks == 1 ? "On" : "Off"), Run("show"));
				// Both passes expect exactly one vibration: turning the box on vibrates, turning
				// it off does not.
				Assert.Equal(before + 1, Handheld.vibrations);
				Run("click Close");
				LoadBattle(2);
				before = Handheld.vibrations;
				int health = SquadHealth();
				EndTurn();
				// The enemy turn must hurt the squad, or the vibration check below would prove
				// nothing.
				Assert.True(SquadHealth() < health);
				Assert.Equal(clicks == 1, Handheld.vibrations > before);
			}
		}

		static int SquadHealth()
		{
			int sum = 0;
			foreach (Unit u in SceneManager.Instance.factions[0].Units)
				sum += u.CurHealth;
			return sum;
		}
	}
}
