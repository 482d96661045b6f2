/*
 * Builds the end-of-mission screen. Start swaps in localized button textures, shows the win or
 * lose title and sound, and lights stars for the chosen difficulty. It then lays out one label and
 * status icon per mission objective, followed by eleven statistic rows. It adds the
 * achievement-scaled reward to the balance on success and animates the counters with iTween
 * ValueTo tweens, whose named callbacks write into value labels kept from addStisticLine. Awake
 * zeroes moneyGained, so only an amount written after Awake and before Start is shown and
 * rewarded. The three button handlers load the next scene through LevelLoader when it exists and
 * through Application.LoadLevel otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using melritec.unity.NGUI.UI;
using melritec.unity.iTweens;
using melritec.unity.NGUI.Internal;
using melritec.unity.NGUI.Use;

namespace melritec.unity.cosmo
{
	public class ResultScreen : UnityEngine.MonoBehaviour
	{
		/// <summary>
		/// Assigned in Awake, so it refers to whichever ResultScreen woke last.
		/// </summary>
		public static ResultScreen Instance;
		public UIButtonClick mission;
		public UIButtonClick replay;
		public UIButtonClick next;
		public UnityEngine.GameObject nextNotActive;
		public UISprite result;
		public UILabel tLabel;
		public UILabel endReason;
		public UnityEngine.GameObject complete;
		public UnityEngine.GameObject notComplete;
		public UILabel stat;
		public UILabel statV;
		/// <summary>
		/// Start sets this to -1 and SelectNext sets it to the next mission's zero-based index.
		/// </summary>
		public static int curMission;
		public static float GUIscaleCoeff = 1f;
		public List<UnityEngine.GameObject> activeStarList = new List<UnityEngine.GameObject>();
		public List<UnityEngine.GameObject> nActiveStarList = new List<UnityEngine.GameObject>();
		public UnityEngine.AudioClip winClip;
		public UnityEngine.AudioClip loseClip;
		public UnityEngine.GameObject versionToolTip;

		/// <summary>
		/// leftX and rightX are the x positions of the statistic name and value columns, rightY is
		/// the base y of the statistic rows, and leftY is the base y of the objective rows.
		/// </summary>
		private float leftX = -2950.691f ;
		private float leftY = 1235.051f;
		private float rightX = -1715;
		private float rightY = 795;

		/// <summary>
		/// Objective labels are placed at leftXOb and their status icons at rightXOb.
		/// </summary>
		private float leftXOb = -2950.691f;
		private float rightXOb = -3010f;

		/// <summary>
		/// These value labels are kept so the tween callbacks can rewrite their text each frame.
		/// </summary>
		private UILabel valTextObj;
		private UILabel valObj;
		private UILabel firstComplete;
		private UILabel enemyKilled;
		[NonSerialized]public int moneyGained = 0;
		private float aspectRatio = 0f;


		void Awake() 
		{
			Instance = this;
			moneyGained = 0;
		}

		private void Start()
		{
			Effects.Instance.StopPlaying();

			UITexture sprite = mission.GetComponent<UITexture>();
			// Copying the material first means the texture change affects only this button, not
			// every object sharing the original material.
			sprite.material = new UnityEngine.Material(sprite.material);
			sprite.mainTexture = LocalizationManager.GetTexture("Button - Missions_g");
			
			sprite = replay.GetComponent<UITexture>();
			sprite.material = new UnityEngine.Material(sprite.material);
			sprite.mainTexture = LocalizationManager.GetTexture("Button - Replay_g");

			sprite = next.GetComponent<UITexture>();
			sprite.material = new UnityEngine.Material(sprite.material);
			sprite.mainTexture = LocalizationManager.GetTexture("Button - Next (active)_g");
			sprite = nextNotActive.GetComponent<UITexture>();
			sprite.material = new UnityEngine.Material(sprite.material);
			sprite.mainTexture = LocalizationManager.GetTexture("Button - Next (non-active)_g");

			if (Mission.Instance.LostCaravanOn) {
				endReason.text = LocalizationManager.GetText ("CaravanReachedPointObjective");
			}

			// This check runs after the caravan check, so a dead first unit of faction 0 overrides
			// that end reason when both apply.
			if (SceneManager.Instance.factions [0].Units [0].IsDead) {
				endReason.text = LocalizationManager.GetText ("CaptanIsDeadObjective");
			}

			curMission = -1;
			int index = Mission.Instance.Id - 1;
			// All three active stars are hidden first, then indices 0 through the difficulty value
			// are lit and their inactive twins hidden. For example, difficulty value 1 lights
			// stars 0 and 1 and leaves star 2 inactive. The value must be at most 2 to stay inside
			// the lists.
			for (int i = 0; i < 3; i++) {
				activeStarList [i].gameObject.SetActive (false);
			}

			for (int i = 0; i <= (int)MissionsInfo.CurMissionDifficulty; i++) {
				activeStarList [i].gameObject.SetActive (true);
				nActiveStarList [i].gameObject.SetActive (false);
			}

			mission.AddCallback (OnMissionsListClick);
			replay.AddCallback (OnReplayClick);
			next.AddCallback (OnNextClick);

			LocalizationManager.GetSprite (result, Mission.Instance.Status == MissionStatus.MissionSucceded ? "Title - You Win_g_" : "Title - You Loose_g_");

			if (Mission.Instance.Status == MissionStatus.MissionSucceded) {
				audio.clip = winClip;
            }
			else
			{
				audio.clip = loseClip;
			}
			audio.volume = GameSettings.effectVolume;
			// Ducks the music for exactly the length of the chosen clip.
			StartCoroutine(volumeSound(audio.clip.length));
			audio.Play();

			MissionInfo info;

			if (Mission.Instance.Status == MissionStatus.MissionSucceded) {
				// index starts as the current mission's zero-based position, and ++index moves to
				// the next one, clamped to the last entry. With 5 missions and Id 5, index becomes
				// 4, then 5, then min(5, 4) = 4, so the last mission checks its own star
				// requirement.
				info = MissionsInfo.missionsInfo[Math.Min(++index, MissionsInfo.missionsInfo.Length - 1)];
				
				if (info.requireStars > GameSettings.Instance.Stars) {
					next.gameObject.SetActive (false); 
				} else {
					next.gameObject.SetActive (true);
					nextNotActive.gameObject.SetActive (false);
				}
			} else {
				// On failure only next is hidden; nextNotActive keeps whatever state it had.
				next.gameObject.SetActive (false);
			}
			
			int row = 0;
			// Counts only ReachPoint and DontLetReachPoint objectives, giving them letter suffixes
			// A, B, C in order.
			int objectiveIndex = 0;

			for (int j = 0; j < Mission.Instance.missionObjectives.Length; j++) {
				MissionObjective objective = Mission.Instance.missionObjectives[j];
				
				UnityEngine.Vector3 pos = new UnityEngine.Vector3 (0, 0, 0);
				UILabel label = Instantiate (tLabel, pos, UnityEngine.Quaternion.Euler (0, 0, 0)) as UILabel;
				label.transform.parent = gameObject.transform;
				
				// Screens 480 pixels wide or less get larger labels and 80-unit row spacing
				// instead of 70. For example, on a wider screen row 2 sits at y = 1235.051 - 75 -
				// 140 = 1020.051.
				if (UnityEngine.Screen.width <= 480) {
					
					label.transform.localScale = new UnityEngine.Vector3 (85 , 85 , 1);
					label.transform.localPosition = new UnityEngine.Vector3 (leftXOb, leftY - label.transform.localScale.y - 80 * row, -250);
				} else {
					label.transform.localScale = new UnityEngine.Vector3 (75 , 75 , 1);
					label.transform.localPosition = new UnityEngine.Vector3 (leftXOb, leftY - label.transform.localScale.y - 70 * row, -250);
				}
				label.transform.localRotation = UnityEngine.Quaternion.Euler (0, 0, 0);
				// The localization key is the objective type's name with "Objective" appended.
				string nam = LocalizationManager.GetText (objective.missionObjectiveType.ToString () + "Objective");
				
				if (objective.missionObjectiveType == MissionObjectiveTypes.Survive) {
					nam = string.Format (nam, Mission.Instance.roundsLimit);
				} else if (objective.missionObjectiveType == MissionObjectiveTypes.ReachPoint ||
				           objective.missionObjectiveType == MissionObjectiveTypes.DontLetReachPoint) {
					nam += string.Format (" {0}", (char)('A' + (objectiveIndex++)));
				}
				label.text = nam;
				
				UnityEngine.GameObject icon = null;
				if (objective.status == MissionObjectiveStatus.Succeeded) {
					icon = UnityEngine.Object.Instantiate (complete, pos, UnityEngine.Quaternion.identity) as UnityEngine.GameObject;
					label.color = new UnityEngine.Color (0.21f, 0.88f, 0.67f, 1.0f);
				} else {
					icon = UnityEngine.Object.Instantiate (notComplete, pos, UnityEngine.Quaternion.identity) as UnityEngine.GameObject;
					label.color = new UnityEngine.Color (1.0f, 0.011f, 0.011f, 1.0f);
				}

				if (icon != null) {
					icon.transform.parent = gameObject.transform;
					if (UnityEngine.Screen.width <= 480) {
						icon.transform.localScale = new UnityEngine.Vector3 (100 , 68 , 1);
						// The icon's y uses the label's scale and the same spacing, so each icon
						// lines up with its label's row.
						icon.transform.localPosition = new UnityEngine.Vector3 (rightXOb, leftY - label.transform.localScale.y - 80 * row, -250);
					} else {
						icon.transform.localScale = new UnityEngine.Vector3 (90 , 58 , 1);
						icon.transform.localPosition = new UnityEngine.Vector3 (rightXOb, leftY - label.transform.localScale.y - 70 * row, -250);
					}

					icon.transform.localRotation = UnityEngine.Quaternion.Euler (0, 0, 0);
				}
				row++;
			}

			addStisticLine (0, "UserTurnsMade", StatisticsManager.UserTurnsMade.ToString ());
			addStisticLine (1, "UnitsKilled", StatisticsManager.FactionData [0].UnitsKilled.ToString ());
			addStisticLine (2, "UnitsLost", StatisticsManager.FactionData [0].UnitsLost.ToString ());
			addStisticLine (3, "BuildingsKilled", StatisticsManager.FactionData [0].BuildingsKilled.ToString ());
			addStisticLine (4, "TotalTime", Utils.TimeToString (StatisticsManager.TotalTime));
			addStisticLine (5, "BuildingsLost", StatisticsManager.FactionData [0].BuildingsLost.ToString ());

			int valPrev = GameSettings.Instance.Money;
			// Per-kill reward times units killed by faction 0. Here it is only displayed and
			// counted down, never added to the balance.
			int valEnemyK = Mission.Instance.moneyForKilledEnemy * StatisticsManager.FactionData [0].UnitsKilled ;
			int valFirstComp = 0;
			if (Mission.Instance.firstWin) {
				valFirstComp = Mission.Instance.winMoneyBonus;
			}
			// PlayerPrefs.GetFloat returns 0 when the key is absent, which leaves the reward
			// unscaled.
			float valAchiv = UnityEngine.PlayerPrefs.GetFloat ("achivementBonus");

			addStisticLine (6, "achivementBonus", valAchiv.ToString()+"%");
			firstComplete = addStisticLine (7, "firstCompleteBonus", valFirstComp.ToString ());
			enemyKilled = addStisticLine (8, "enemyKilledBonus", valEnemyK.ToString ());
			// The GM row shows moneyGained before the achievement percentage is applied.
			valObj = addStisticLine (9, "GM", moneyGained.ToString ());
			valTextObj = addStisticLine (10, "Money", valPrev.ToString ());

			// Applies the achievement percentage and truncates the result to an int. For example,
			// 200 at 25% becomes 250.
			moneyGained = (int)(moneyGained * (1f + valAchiv / 100f));
			if (Mission.Instance.Status == MissionStatus.MissionSucceded) {
				// On failure the balance is unchanged, so the money tween below runs from a value
				// to itself.
				GameSettings.Instance.AddMoney (moneyGained);
			}

			// ValueTo calls the named method on this GameObject every frame with the interpolated
			// value. The balance counts up after 1 second, while the three bonus rows count down
			// to zero after 0.5 seconds.
			iTween.ValueTo(gameObject, iTween.Hash ("from", valPrev, "to", GameSettings.Instance.Money,
	                                                        "time", 2,"delay",1, "onUpdate","UpdateMoney"));

			iTween.ValueTo(gameObject, iTween.Hash ("from", moneyGained, "to", 0, 
			                                        "time", 2,"delay", 0.5f,"onUpdate","UpdateGainedMoney"));
			iTween.ValueTo(gameObject, iTween.Hash ("from", valFirstComp, "to", 0, 
			                                        "time", 2,"delay", 0.5f,"onUpdate","UpdateFC"));
			iTween.ValueTo(gameObject, iTween.Hash ("from", valEnemyK, "to", 0, 
			                                        "time", 2,"delay",0.5f, "onUpdate","UpdateEK"));
		}

		/// <summary>
		/// After t seconds, creates a copy of versionToolTip under this screen's parent at local
		/// position (0, 0, 2) with a uniform scale of 0.015.
		/// </summary>
		private IEnumerator toolTipVersion(float t)
		{
			yield return new UnityEngine.WaitForSeconds(t);
			
			UnityEngine.Vector3 pos = new UnityEngine.Vector3 (0, 0, 2);
			float ds = 1;
			UnityEngine.Vector3 newScale = new UnityEngine.Vector3(0.015f*ds, 0.015f*ds, 0.015f*ds);
			
			UnityEngine.GameObject toolTip = Instantiate(this.versionToolTip) as UnityEngine.GameObject;
			toolTip.gameObject.transform.parent = gameObject.transform.parent.transform;
			toolTip.transform.localPosition = pos;
			toolTip.transform.localScale = newScale;
		}

		/// <summary>
		/// Called by name from the iTween onUpdate of the balance tween.
		/// </summary>
		void UpdateMoney(int newScore) {
			valTextObj.text = newScore.ToString();
		}

		void UpdateGainedMoney(int newScore) {
			valObj.text = newScore.ToString();
		}
		void UpdateFC(int newScore) {
			firstComplete.text = newScore.ToString();
		}
		void UpdateEK(int newScore) {
			enemyKilled.text = newScore.ToString();
		}

		/// <summary>
		/// Creates a name label and a value label on the same row; both use y = rightY - 70 - 60 *
		/// pLineIndex + 50. For index 3 that gives 795 - 70 - 180 + 50 = 595. Only the value label
		/// is returned, so callers can update its text later.
		/// </summary>
		private UILabel addStisticLine(int pLineIndex, string pNameKey, string pValue)
		{
			UnityEngine.Vector3 pos = UnityEngine.Vector3.zero;
			UILabel nameLabel = Instantiate(stat, pos, UnityEngine.Quaternion.Euler(0,0,0)) as UILabel;
			nameLabel.transform.parent = gameObject.transform;

			nameLabel.transform.localScale = new UnityEngine.Vector3 (70 , 70, 1);
			nameLabel.transform.localPosition = new UnityEngine.Vector3  (leftX, rightY - nameLabel.transform.localScale.y - 60 * pLineIndex+50, -250);
			
			nameLabel.transform.localRotation = UnityEngine.Quaternion.Euler(0,0,0);
			nameLabel.text = LocalizationManager.GetText (pNameKey);

			UILabel valueLabel = Instantiate(statV, pos, UnityEngine.Quaternion.Euler(0,0,0)) as UILabel;
			valueLabel.transform.parent = gameObject.transform;

			valueLabel.transform.localScale = new UnityEngine.Vector3 (70 , 70, 1);
			valueLabel.transform.localPosition = new UnityEngine.Vector3  (rightX, rightY - nameLabel.transform.localScale.y - 60 * pLineIndex+50, -250);

			valueLabel.transform.localRotation = UnityEngine.Quaternion.Euler(0,0,0);
			valueLabel.text = pValue;

			return valueLabel;
		}
		
		/// <summary>
		/// Cuts the main music to 30% of its current volume, then after the wait sets it to
		/// GameSettings.soundVolume rather than the earlier level.
		/// </summary>
		private IEnumerator volumeSound(float time) 
		{
			Effects.Instance.MainMusic.volume = Effects.Instance.MainMusic.volume * 0.3f;
			yield return new UnityEngine.WaitForSeconds(time);
			Effects.Instance.MainMusic.volume = GameSettings.soundVolume;
		}
		/// <summary>
		/// Re-enables moving input and destroys this screen before setting selectFirstMission and
		/// loading SelectMission.
		/// </summary>
		private void OnMissionsListClick() 
		{
			InputManager.Instance.EnableMovingInput = true;
			UnityEngine.Object.DestroyObject(gameObject);
			
			GameSettings.Instance.selectFirstMission=true;
			if (LevelLoader.Instance != null) 
			{
				LevelLoader.Instance.LoadLevel("SelectMission");
				if (Music.Instance != null) 
				{
					Music.Instance.Stop();
				}
			} 
			else 
			{
				UnityEngine.Application.LoadLevel("SelectMission");
			}
		}

		private void OnNextClick() {
			
			// In the test version, counts how many of the first MissionsOpen missions have at
			// least one star. When every one of them does, the player is sent to the mission list
			// instead of the next mission.
			if (Versions.Instance.TestVesrion) {
				int counter = 0;
				for (int i = 0; i < Versions.Instance.MissionsOpen; i++) {
					
					MissionInfo info = MissionsInfo.missionsInfo[i];
					
					MissionState state = GameSettings.Instance.GetMissionState(info.sceneName);
					if (state == MissionState.OneStar || state == MissionState.TwoStar ||
					    state == MissionState.ThreeStar) {
						counter++;
					}
				}
				if (counter >= Versions.Instance.MissionsOpen) {
					
					OnMissionsListClick();
					
				} else {
					SelectNext ();
				}
			} else {
				SelectNext ();
			}	
		}

		private void SelectNext()
		{
			// With Id 3, CurMissionIndex is first 2, then difficultyLevel and CurMissionIndex
			// become 3, the next mission's zero-based index. difficultyLevel ends as the integer
			// value of Easy.
			int changer = Mission.Instance.Id - 1;
			MissionsInfo.CurMissionIndex = changer++;
			
			UIButtonClick.difficultyLevel = changer++;
			MissionsInfo.CurMissionIndex = UIButtonClick.difficultyLevel;
			MissionsInfo.CurMissionDifficulty = MissionDifficulty.Easy;
			UIButtonClick.difficultyLevel = (int)MissionsInfo.CurMissionDifficulty;
			curMission = MissionsInfo.CurMissionIndex;
			
			// Sets selectNextMission before loading SelectMission, as the mission list handler
			// does with selectFirstMission.
			GameSettings.Instance.selectNextMission=true;
			if (LevelLoader.Instance != null) 
			{
				LevelLoader.Instance.LoadLevel("SelectMission");
				if (Music.Instance != null) 
				{
					Music.Instance.Stop();
				}
			} 
			else 
			{
				UnityEngine.Application.LoadLevel("SelectMission");
			}
		}
		/// <summary>
		/// Points CurMissionIndex at the current mission and reloads the loaded scene. LevelLoader
		/// gets it by name and Application.LoadLevel by index.
		/// </summary>
		private void OnReplayClick() 
		{
			InputManager.Instance.EnableMovingInput = true;
			MissionsInfo.CurMissionIndex = Mission.Instance.Id - 1;
			
			UnityEngine.Object.DestroyObject(gameObject);
			
			if (LevelLoader.Instance != null) 
			{
				LevelLoader.Instance.LoadLevel(UnityEngine.Application.loadedLevelName);
				if (Music.Instance != null) 
				{
					Music.Instance.Stop();
				}
			} 
			else 
			{
				UnityEngine.Application.LoadLevel(UnityEngine.Application.loadedLevel);
			}
		}
	}

}
