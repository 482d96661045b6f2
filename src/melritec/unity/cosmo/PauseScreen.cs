/*
 * Builds and runs the in-game pause overlay. On start it loads localized button textures and
 * titles, shows the money count, and lays out one label per mission objective, with a success or
 * failure icon where one applies. Its three buttons and the Android back key all end by destroying
 * the overlay, which raises OnClose from OnDestroy. The missions-list and restart buttons also
 * delete the saved game state and load another scene, while resume only re-enables movement input.
 */
using UnityEngine;
using System.Collections.Generic;
using melritec.unity.NGUI.Use;
using melritec.unity.NGUI.UI;

namespace melritec.unity.cosmo {
	public class PauseScreen : MonoBehaviour {
		public delegate void CloseHandler ();
		/// <summary>
		/// Raised from OnDestroy, after which all handlers are dropped, so each subscriber is
		/// notified at most once per overlay.
		/// </summary>
		public event CloseHandler OnClose;
		 
		/// <summary>
		/// Points at the most recently awakened overlay.
		/// </summary>
		public static PauseScreen Instance;

		public UIButtonClick mission;
		public UIButtonClick continueB;
		public UIButtonClick restartB;

		public UISprite pauseTitle;

		public UILabel missionName;
		public UILabel missionObjective;
		public UILabel missionObjectiveTitle;

		public UILabel missionDescription;
		public UILabel missionDescriptionTitle;

		public UIPanel ParentPanel;

		public UILabel money;

		/// <summary>
		/// Hold only the last icon created and the last objective's position; each loop pass
		/// overwrites them.
		/// </summary>
		GameObject objectiveStatus;
		Vector3 statusPos;

		/// <summary>
		/// Index 0 is the icon template for a succeeded objective and index 1 for a failed one.
		/// </summary>
		public List <GameObject> status = new List<GameObject>() ;

		float aspectRatio;

		public static float GUIscaleCoeff = 1;

		void Awake ()
		{
			Instance = this;
		}

		void Start () 
		{
			UITexture btn;
			
			// Each button's material is replaced by a fresh copy before its localized texture is
			// assigned.
			btn = restartB.GetComponent <UITexture>();
			btn.material = new Material (btn.material);
			btn.mainTexture = LocalizationManager.GetTexture("Button - Restart_p");

			btn = continueB.GetComponent <UITexture> ();
			btn.material = new Material (btn.material);
			btn.mainTexture = LocalizationManager.GetTexture("Button - Continue_p");

			btn = mission.GetComponent <UITexture> ();
			btn.material = new Material (btn.material);
			btn.mainTexture = LocalizationManager.GetTexture("Button - Missions_p");

			
			LocalizationManager.GetSprite (pauseTitle, "Title - Pause_p_");

			// Screens 480 pixels wide or narrower get a fixed smaller scale and offset for the
			// panel.
			if (UnityEngine.Screen.width <= 480) {
				ParentPanel.gameObject.transform.localScale = new Vector3 (0.02559849f, 0.02559849f, 0.02559849f);
				ParentPanel.gameObject.transform.localPosition = new Vector3 (412.2404f, -235.2382f, -0.001335144f);
			}

			money.text = GameSettings.Instance.Money.ToString ();
			
			mission.AddCallback (OnMissionsListClick);
			continueB.AddCallback (OnResumeClick);
			restartB.AddCallback (OnReplayClick);
			
			missionObjectiveTitle.text = LocalizationManager.GetText ("PauseMissionObjectives");
			missionDescriptionTitle.text = LocalizationManager.GetText ("MissionDescriptionTitle");

			MissionInfo info = MissionsInfo.CurMission;

			missionName.text = LocalizationManager.GetText(info.sceneName + "Name");

			// Counts the point objectives labelled so far, so they are lettered A, B, C in order.
			int pointLetter = 0;

			for (int i = 0; i < Mission.Instance.missionObjectives.Length; ++i) {

				MissionObjective current = Mission.Instance.missionObjectives[i];

				Vector3 pos;
				
				if (UnityEngine.Screen.width <= 480) {
					pos = new Vector3 (-3470f, 1120f, -300f);
				} else {
					pos = new Vector3 (-3335f, 1175f, -300f);
				}

				// The missionObjective label is a template, cloned once per objective and
				// reparented under this overlay.
				UILabel currentObjective = Instantiate (missionObjective, pos, Quaternion.identity) as UILabel;
				currentObjective.transform.parent = gameObject.transform;

				if (UnityEngine.Screen.width <= 480) {
					currentObjective.transform.localScale = new Vector3(100, 90, 1);
					currentObjective.transform.localRotation = Quaternion.Euler (0, 0, 0);
					// Rows step down by 100 units on narrow screens and by 75 otherwise. For
					// example, the third objective (i = 2) on a wide screen sits at y = 1175 - 150
					// = 1025.
					currentObjective.transform.localPosition = new Vector3(pos.x, pos.y - 100 * i, pos.z);
				} else {
					currentObjective.transform.localScale = new Vector3(88, 88, 1);
					currentObjective.transform.localRotation = Quaternion.Euler (0, 0, 0);
					currentObjective.transform.localPosition = new Vector3(pos.x, pos.y - (75 * i), pos.z);
				}

				string objectiveStr = LocalizationManager.GetText(current.missionObjectiveType + "Objective");

				if (current.missionObjectiveType == MissionObjectiveTypes.Survive) {
						
						// Picks the message form from the rounds left, remaining = roundsLimit -
						// (RoundId - 1). Counts from 11 to 19 always use the plain key. Otherwise
						// a last digit of 1 uses the One key (1, 21), 2 to 4 the Two key (3, 24),
						// and 5 to 9 or 0 the plain key again (5, 20).
						if (((Mission.Instance.roundsLimit - (SceneManager.Instance.RoundId - 1)) / 10) != 1) {

							int mod = (Mission.Instance.roundsLimit - (SceneManager.Instance.RoundId - 1)) % 10;
						
							if (mod == 1)
								objectiveStr = LocalizationManager.GetText(current.missionObjectiveType + "ObjectiveOne");

							if (mod > 1) 
								objectiveStr = LocalizationManager.GetText(current.missionObjectiveType + "ObjectiveTwo");
							
							if ((mod >= 5) || (mod == 0))
								objectiveStr = LocalizationManager.GetText(current.missionObjectiveType + "Objective");

						} else  {
							objectiveStr = LocalizationManager.GetText(current.missionObjectiveType + "Objective");
						}

					// The rounds-left count is then inserted into the chosen text; for example,
					// roundsLimit 10 at RoundId 4 gives 7.
					objectiveStr = string.Format(objectiveStr, (Mission.Instance.roundsLimit - (SceneManager.Instance.RoundId - 1)));

				}

				currentObjective.text = objectiveStr;

				if ((current.missionObjectiveType == MissionObjectiveTypes.ReachPoint) ||
				    (current.missionObjectiveType == MissionObjectiveTypes.DontLetReachPoint)) {

					// Appends a letter from 'A' upward; pointLetter advances only for these two
					// objective types.
					currentObjective.text += string.Format(" {0}", (char) ('A' + pointLetter++));

				}

				missionDescription.text = LocalizationManager.GetText(info.sceneName + "Desc");
				

				// Icons are placed 70 units left of and 30 below the label, with the text tinted
				// green for succeeded or red for failed; other states get no icon.
				statusPos = currentObjective.transform.localPosition;

				if (current.status == MissionObjectiveStatus.Succeeded) {
					objectiveStatus = (GameObject) Instantiate(status[0].gameObject, statusPos, Quaternion.identity);
					objectiveStatus.transform.parent = gameObject.transform;

					objectiveStatus.transform.localRotation = Quaternion.Euler (0, 0, 0);
					objectiveStatus.transform.localPosition = new Vector3(statusPos.x - 70, statusPos.y - 30, statusPos.z);
					objectiveStatus.transform.localScale = new Vector3(100, 68, 0);
					currentObjective.color = new Color(0.21f, 0.88f, 0.67f, 1);
				}
				else if (current.status == MissionObjectiveStatus.Failed) {
					objectiveStatus = (GameObject) Instantiate(status[1].gameObject, statusPos, Quaternion.identity);
					objectiveStatus.transform.parent = gameObject.transform;

					objectiveStatus.transform.localRotation = Quaternion.Euler (0, 0, 0);
					objectiveStatus.transform.localPosition = new Vector3(statusPos.x - 70, statusPos.y - 30, statusPos.z);
					objectiveStatus.transform.localScale = new Vector3(60, 60, 0);
					currentObjective.color = new Color(1, 0.011f, 0.011f, 1);
				}
			}

		}

		void Update() {
			// The Android back key acts as the resume button.
			if ((Application.platform == RuntimePlatform.Android) &&
			    Input.GetKeyUp (KeyCode.Escape)) {
				OnResumeClick();
			}
		}


		/// <summary>
		/// Re-enables movement, closes the overlay and drops the saved state before loading the
		/// SelectMission scene; music is stopped only when the level loader is present.
		/// </summary>
		void OnMissionsListClick()
		{
			InputManager.Instance.EnableMovingInput = true;
			DestroyObject (this.gameObject);

			GameSettings.Instance.DeleteCurrentGameState ();
			
			GameSettings.Instance.selectFirstMission = true;
			
			if (LevelLoader.Instance != null) {
				
				LevelLoader.Instance.LoadLevel ("SelectMission");
				
				if (Music.Instance != null)
					Music.Instance.Stop ();

			}
			else
				Application.LoadLevel ("SelectMission");
		}

		/// <summary>
		/// Reloads the current scene by index after discarding the saved state, so the mission
		/// starts fresh.
		/// </summary>
		void OnReplayClick()
		{
			InputManager.Instance.EnableMovingInput = true;
			DestroyObject (gameObject);
			
			GameSettings.Instance.DeleteCurrentGameState ();
			
			Application.LoadLevel(Application.loadedLevel);
		}
		
		
		void OnResumeClick()
		{
			InputManager.Instance.EnableMovingInput = true;
			DestroyObject (gameObject);
		}
		
		
		/// <summary>
		/// Every button path destroys the overlay, so closing listeners are notified here; clearing
		/// the event keeps them from being called again.
		/// </summary>
		void OnDestroy()
		{
			if(OnClose != null)
			{
				OnClose();
				OnClose = null;
			}
		}

	}
}
