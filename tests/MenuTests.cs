using System.Linq;
using UnityEngine;
using melritec.unity.cosmo;
using melritec.unity.cosmo.chooseUnitsScene;
using CosmoBattles.Host;
using Xunit;
using static CosmoBattles.Tests.Play;

namespace CosmoBattles.Tests
{
	// The mission map (SelectMission) and the squad screen (ChooseUnitsScene) as the start builds them.
	public class MenuTests
	{
		// Boots on a fresh PlayerPrefs file with these stars won in missions 1, 2, ... and loads SelectMission.
		static SelectMission_Demo MissionMap(params int[] stars)
		{
			FreshStart();
			for (int i = 0; i < stars.Length; i++)
				if (stars[i] > 0)
					GameSettings.Instance.SetMissionState("mission" + (i + 1), (MissionState)stars[i]);
			Player.LoadSceneNow("SelectMission");
			Player.Frames(3);
			return SelectMission_Demo.Instance;
		}

		// A mission opens when at most one past the last won one and its stars are there; the test version keeps
		// missions past Versions.MissionsOpen (5) locked, and with all of those won shows its tooltip.
		[Theory]
		[InlineData(new int[0], 1)]
		[InlineData(new[] { 1 }, 2)]
		[InlineData(new[] { 1, 0, 1 }, 3)]
		[InlineData(new[] { 3, 3, 3, 3, 3 }, 5)]
		public void MissionsOpenByWinsStarsAndTheTestVersionCap(int[] stars, int open)
		{
			SelectMission_Demo map = MissionMap(stars);
			// Indexes count from 0: open = 3 means Mission[0] to Mission[2], missions 1 to 3.
			int[] opened = Enumerable.Range(0, 20).Where(i => map.Mission[i].collider.enabled).ToArray();
			Assert.Equal(Enumerable.Range(0, open), opened);
			// The first closed mission shows its passive icon.
			Assert.True(map.Mission[open].GetComponent<MissionBlock>().passiveIcon.gameObject.activeSelf);
			// The tooltip shows only when the cap itself stops the player.
			Assert.Equal(open == 5, GameObject.Find("VersionToolTip(Clone)") != null);
		}

		[Fact]
		public void WonMissionOffersHarderLevelsAndNextLeadsToChooseUnits()
		{
			SelectMission_Demo map = MissionMap(1);
			Run("click Mission1");
			Assert.True(map.mainMenu.activeSelf);
			Run("click Hard");
			Assert.Equal(MissionDifficulty.Hard, MissionsInfo.CurMissionDifficulty);
			// The reward text follows the chosen difficulty.
			Assert.Equal("$ 200", map.rewardValue.text);
			// A tap on Borders closes the menu.
			Run("tap Borders");
			Assert.False(map.mainMenu.activeSelf);

			// Mission 2, never won, offers Easy alone.
			Run("click Mission2");
			Assert.False(map.difListOff[1].gameObject.activeSelf || map.difListOff[2].gameObject.activeSelf);
			Assert.Equal(MissionDifficulty.Easy, MissionsInfo.CurMissionDifficulty);
			Run("click Next");
			Assert.Equal("ChooseUnitsScene", Application.loadedLevelName);
			Assert.Equal("mission2", MissionsInfo.CurMission.sceneName);
		}

		// ChooseUnitsScene of mission2 (2 slots; one Scout and one MeleeTank), tutorial done, with that much money.
		static ChooseUnits Squad(int money)
		{
			MissionMap(1);
			PlayerPrefs.SetInt("GUITutorialState", 1);
			// Added on top of the start's money; Squad(0) adds nothing.
			GameSettings.Instance.AddMoney(money);
			Run("click Mission2");
			Run("click Next");
			return ChooseUnits.Instance;
		}

		[Fact]
		public void FillingAndEmptyingSlotsKeepsCountsAndPlayTakesTheSquad()
		{
			ChooseUnits c = Squad(0);
			Run("drag Airplane CaptainSlot");
			Run("drag MeleeTank Slot");
			// Entries go by UnitClassType, Airplane first and MeleeTank second; each was the only
			// one, so both drop to 0.
			Assert.Equal(new[] { 0, 0 }, c.libraryUnitsCount.Take(2));
			Assert.Equal("0", c.unitsCountText[1].text);
			Run("click Remove");
			Assert.Equal(1, c.libraryUnitsCount[(int)UnitClassType.MeleeTank]);
			Assert.Equal("1", c.unitsCountText[1].text);
			// Play stays hidden while a slot is empty.
			Assert.False(c.play.gameObject.activeSelf);

			Run("drag MeleeTank Slot");
			Run("click Play");
			Assert.Equal(new[] { UnitClassType.Airplane, UnitClassType.MeleeTank }, SceneManager.selfUnitsType);
			Assert.Equal("mission2", Application.loadedLevelName);
		}

		// A tap on a bar icon selects the unit it shows, at its level: Remove gives back that unit's own type.
		[Fact]
		public void TappedBarIconSelectsItsUnitAndRemoveGivesItBack()
		{
			ChooseUnits c = Squad(900);
			Run("click Add");
			Run("click Upgrade");
			Run("tap MeleeTank");
			Run("tap Airplane");
			Assert.True(c.upgrade.gameObject.activeSelf); // 600 left, as much as the next level costs
			Run("tap MeleeTank");
			Run("click Add");
			// The upgraded Scout's icon, moved to the second slot, shows its new level.
			Run("drag UnitIcon UnitIcon 2");
			Assert.Equal("600", c.moneyForUpgrade.text);
			Assert.True(c.upgrade.gameObject.activeSelf);
			Run("tap MeleeTank");
			Run("tap UnitIcon");
			Assert.Equal(UnitClassType.Airplane, Vehicles3D.Instance.SelectedUnit.unitType);
			Run("click Remove");
			// Only the Airplane comes back; the MeleeTank stays in its slot.
			Assert.Equal(new[] { 1, 0 }, c.libraryUnitsCount.Take(2));
		}

		[Fact]
		public void UpgradeIsChargedSavedAndOfferedWhileMoneyCovers()
		{
			ChooseUnits c = Squad(700);
			Assert.True(c.upgrade.gameObject.activeSelf);
			Run("click Upgrade");
			// 700 less the 300 for level 1 leaves 400.
			Assert.Equal(400, GameSettings.Instance.Money);
			Assert.Equal(1, Vehicles3D.Instance.SelectedUnit.level);
			// Upgrade shows while money is at least the next cost (600 of 600 is enough), so 400
			// hides it.
			Assert.False(c.upgrade.gameObject.activeSelf); // the next level costs 600

			PlayerPrefs.Reload();
			// Reload and boot drop what is in memory, so both values must come from the save.
			Game.Boot();
			Assert.Equal(1, GameSettings.Instance.GetUnitLevel(UnitClassType.Airplane));
			Assert.Equal(400, GameSettings.Instance.Money);
		}
	}
}
