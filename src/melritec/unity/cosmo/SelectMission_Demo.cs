/*
 * Runs a mission-select map screen. Awake removes root objects left by earlier scenes, makes sure
 * the settings, prefab-library and music singletons exist, and resets the static counters. Start
 * scales the UI to the screen, wires the button callbacks, then locks or decorates each mission
 * block from its saved state and the player's star total. Selecting a mission updates
 * MissionsInfo.CurMissionIndex, moves the selection frame and shows the detail panel in place of
 * the left menu, and a short tap on the map reverses that. UIButtonClick.difficultyLevel is a
 * shared static that OnMissionSelect reads as a mission index and OnDifficultySelect reads as a
 * difficulty, so the order of writes to it matters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using melritec.unity.NGUI.UI;
using melritec.unity.NGUI.Use;
using melritec.unity.cosmo.chooseUnitsScene;
using Random = UnityEngine.Random;

namespace melritec.unity.cosmo
{
	public class SelectMission_Demo : MonoBehaviour 
	{
	
	
		public static float GUIscaleCoeff = 1;
		
		public static bool IS_PUBLICSHER_BUILD = true;
		
		
		/// <summary>
		/// Assigned in Awake, so it refers to the most recently awakened instance.
		/// </summary>
		public static SelectMission_Demo Instance;
				
				/// <summary>
				/// Passed to Utils.createSingleton in Awake under fixed object names.
				/// </summary>
				public GameObject settingsPrefab; 
				public GameObject prefabsLibraryPrefab;
				public GameObject MusicPrefab;
				
		
		public UIButtonClick Back;
		public UIButtonClick Next;
		
		public UILabel missionName;
		public UILabel missionObjective;
		public UILabel missionDescription;
	
		public UILabel missionDesriptionTitle;
		public UILabel missionObjectiveTitle;
		
		public UILabel rewardKey;
		public UILabel rewardValue;
		
		/// <summary>
		/// Parallel per-difficulty lists indexed by difficulty 0 to 2. The button in difListOff for
		/// the selected difficulty is hidden, and the other buttons are shown. Start indexes
		/// difListLabel 0 to 2 directly, so each list needs at least three entries.
		/// </summary>
		public List<UIButtonClick> difListOff = new List<UIButtonClick>();
		public List<UILabel> difListLabel = new List<UILabel>();
		public List<UITexture> diffListStars = new List<UITexture>();
	
		/// <summary>
		/// Textures for selectLevel, indexed by difficulty.
		/// </summary>
		public List<Texture> activeLevel = new List<Texture>();
		
		public UITexture MissionChooseTitle;
		
		/// <summary>
		/// Ordered like MissionsInfo.missionsInfo: entry i is the button for missionsInfo[i] and
		/// for CurMissionIndex i.
		/// </summary>
		public List<UIButtonClick> Mission = new List<UIButtonClick>();
	
		public GameObject activeStar;
		public GameObject notActStar;
		
		public UITexture selectLevel;
		
		/// <summary>
		/// Set by InfoClick. Update skips a map tap while it is set and clears it at the end of
		/// every frame.
		/// </summary>
		private bool m_infoWindow = false;
		
		/// <summary>
		/// Static, so Awake resets it. Counts open missions that have one to three stars. When it
		/// reaches count in a test version, the version tooltip is shown instead of the normal one.
		/// </summary>
		private static int openMissions;
		/// <summary>
		/// Number of missions that can be selected: all of Mission, or
		/// Versions.Instance.MissionsOpen in a test version.
		/// </summary>
		private static int count;
		
		
		/// <summary>
		/// Stays zero until GoBack or GoNext loads a scene. After that, further scene loads are
		/// ignored.
		/// </summary>
		private int touchC;
		public UIRoot UIRootParent;
		
		public UILabel allStars;
		
		/// <summary>
		/// Frame placed over the selected mission. OnTap moves it to local z 50000.
		/// </summary>
		public GameObject selectionRam;
		public List<GameObject> diffButton = new List<GameObject>();
		
		/// <summary>
		/// Index 0 holds the panel position used when the selection lies right of the map camera,
		/// and index 1 holds the position otherwise.
		/// </summary>
		public List<GameObject> sidePositions = new List<GameObject>();
		
		public Vector2 origSize = new Vector2(1024, 600);
		
		public UILabel screenInfo;
		
		/// <summary>
		/// World point where a press on "Borders" began. Vector3.zero means no press is pending.
		/// </summary>
		private Vector3 startMousePos = Vector3.zero;
		
		public UIViewport mapCamera;
		public GameObject mapCameraPosition;
		
		public GameObject parent;
		
		public GameObject mainMenu;
		public GameObject infoWindow;
		
		public GameObject leftMenu;
		/// <summary>
		/// Becomes 2 on screens 480 pixels wide or narrower, doubling the left menu's scale.
		/// </summary>
		private float m_leftSize = 1;
		public GameObject toolTipWindow;
		
		public GameObject versionToolTip;
		/// <summary>
		/// The single live tooltip. Both show methods do nothing while it exists, and opening the
		/// detail panel destroys it.
		/// </summary>
		private GameObject toolTip;
		
		public UIButtonClick info;
		
		
	
		private void Awake()
		{
			
			// Destroys the roots of the previous scenes' singletons so their UI does not stay in
			// this scene.
			if(StartScene.Instance != null){
				Destroy(StartScene.Instance.parent);	
			}
			
			if(ChooseUnits.Instance != null){
				Destroy(ChooseUnits.Instance.parent);	
			}
			
			if(Music.Instance != null && !Music.Instance.isPlay())
			{
				Music.Instance.Play();
			}	
			
			Instance = this;
			
			Utils.InitLog();
			
			Utils.createSingleton("GameSettingsGO",settingsPrefab);
			Utils.createSingleton("PrefabsLibraryGO",prefabsLibraryPrefab);
			Utils.createSingleton("MusicPrefab",MusicPrefab);
			
			// These statics outlive scene loads, so they are reset each time the scene is entered.
			openMissions = 0;
			count = 0;
		}
	
		private void Start()
		{
		    // The panel stays active during setup and is hidden near the end of Start unless a
		    // mission gets selected.
		    mainMenu.SetActive(true);
		    
		    touchC = 0;
		    
			// coeff depends only on aspect ratio. At 1920x1080 (ratio ≈1.78) it is 600/1080 ≈
			// 0.556, so minimumHeight = (int)(800 × 0.556) = 444. At 1024x768 (ratio ≈1.33) it is
			// 1024/1024 = 1, giving 800.
			float coeff = 0.0f;
			
			if(Screen.width < 1280){
				if((float)Screen.width/(float)Screen.height >= 1.75f){
					coeff = 600f/Screen.height;
				}else{
					coeff = 1024f/Screen.width;		
				}
			}else{
				if((float)Screen.width/(float)Screen.height >= 1.75f){
					coeff = 600f/Screen.height;
				}else{
					coeff = 1024f/Screen.width;		
				}
			}
			
			
			if(Screen.width <= 480){
				m_leftSize = 2;
			}
			
			// Multiplies the current scale by width/1024 × m_leftSize. At 480 wide that is
			// 480/1024 × 2 = 0.9375.
			leftMenu.transform.localScale = new Vector3(((float)Screen.width / 1024) * leftMenu.transform.localScale.x * m_leftSize,
				((float)Screen.width / 1024) * leftMenu.transform.localScale.y * m_leftSize,
				((float)Screen.width / 1024) * leftMenu.transform.localScale.z * m_leftSize);
			
			
			if(Screen.width > 1280){
				mapCamera.fullSize = 90;
			}
			
			// Screens with a ratio of 1.4 or less turn off automatic root scaling. The same
			// threshold later shifts mission buttons 6397 units along x.
			if((float)Screen.width/(float)Screen.height <= 1.4f){	
				UIRootParent.automatic = false;
			}
			
			mainMenu.GetComponent<UIRoot>().minimumHeight = (int)(800f * coeff);
			
			screenInfo.text = Screen.width +" "+ Screen.height +" "+ infoWindow.transform.localScale +" "+ mapCamera.fullSize;
			
			UIButtonClick.difficultyLevel = 0;
			UITexture nextTex = Next.GetComponent<UITexture>();
			// Copies the material so that changing the texture affects only this button.
			nextTex.material = new Material(nextTex.material);
			nextTex.mainTexture = LocalizationManager.GetTexture("Button - Next");
			
			UITexture backTex = Back.GetComponent<UITexture>();
			backTex.material = new Material(backTex.material);
			backTex.mainTexture = LocalizationManager.GetTexture("Button - Back");
			
			rewardKey.text = LocalizationManager.GetText("MissionReward");
	
			
			Back.AddCallback(GoBack);
			Next.AddCallback(GoNext);
			
			info.AddCallback(InfoClick);
			
			
			missionDesriptionTitle.text = LocalizationManager.GetText("MissionDescriptionTitle");
			missionObjectiveTitle.text = LocalizationManager.GetText("MissionObjectiveTitle");
			
			
			for(int i = 0;i < 3;i ++){
				difListLabel[i].text = LocalizationManager.GetText("Dif"+i);
			}
			
			for(int i = 0;i < difListOff.Count;i ++){
				difListOff[i].GetComponent<UIButtonClick>().AddCallback(OnDifficultySelect);
			}
			
			count = Mission.Count;
			
			// In a test version, missions from MissionsOpen onward are locked and get no select
			// callback.
			if(Versions.Instance.TestVesrion){
				count = Versions.Instance.MissionsOpen;
			
				for(int i = count;i < Mission.Count;i ++){
					MissionInfo mInfo = MissionsInfo.missionsInfo[i];
					UIButtonClick ub = Mission[i].GetComponent<UIButtonClick>();
					
					if((float)Screen.width/(float)Screen.height <= 1.4f){	
						Mission[i].transform.localPosition = 
							new Vector3(Mission[i].transform.localPosition.x + 6397,Mission[i].transform.localPosition.y,Mission[i].transform.localPosition.z);
					}
					
					TurnMission(ub,mInfo,true);
				}
			}
			
			// At step i, LastWinMissionIndex holds the last index up to i whose state is not
			// NotCompleted. Mission i is locked if it lies more than one past that index or needs
			// more stars than the player owns. For example, with index 2 as the last won, mission
			// 3 opens and mission 4 locks.
			for(int i = 0;i < count;i ++){
				MissionInfo mInfo = MissionsInfo.missionsInfo[i];
				UIButtonClick ub = Mission[i].GetComponent<UIButtonClick>();
				ub.AddCallback(OnMissionSelect);
				
				MissionState ms = GameSettings.Instance.GetMissionState(mInfo.sceneName);
				
				if(ms != MissionState.NotCompleted){
					MissionsInfo.LastWinMissionIndex = i;
				}
				
				if((float)Screen.width/(float)Screen.height <= 1.4f){	
					Mission[i].transform.localPosition = 
						new Vector3(Mission[i].transform.localPosition.x + 6397,Mission[i].transform.localPosition.y,Mission[i].transform.localPosition.z);
				}
				
				if(i > MissionsInfo.LastWinMissionIndex + 1 || mInfo.requireStars > GameSettings.Instance.Stars){
					TurnMission(ub,mInfo,false);
				}else{
					// Adds three star icons per open mission. The first (int)ms of them use
					// activeStar. Each sits 17 + 11×j units right of and 38 units above the
					// button, and 10 units nearer in z.
					for(int j = 0;j < 3;j ++){
						GameObject starPrefab = j < (int)ms ? activeStar : notActStar;
						Vector3 pos = Mission[i].transform.position;
						GameObject star = (GameObject)Instantiate(starPrefab,pos,Quaternion.identity);
						star.transform.parent = Mission[i].gameObject.transform;
						
						star.transform.localScale = new Vector3(18,18,18);
						
						Vector3 offset = new Vector3(pos.x + 17,pos.y,pos.z);
						
						star.transform.position = new Vector3(offset.x + 11 * j,pos.y + 38,pos.z-10);
						
						MissionBlock mp = ub.GetComponent<MissionBlock>();
						mp.mission.transform.localPosition = new Vector3(1.43f,0.7f,-9);
						
						if(mp.black != null){
							mp.black.transform.localScale = new Vector3(34.5f,34,1);
							mp.black.transform.localPosition = new Vector3(1.4444f,0.55f,-9);
						}
						
						mp.x.gameObject.SetActive(false);
						mp.star.gameObject.SetActive(false);
						mp.number.gameObject.SetActive(false);
					}
				
					// Only starred missions count toward openMissions. Open but uncompleted
					// missions do not.
					if(ms == MissionState.OneStar || ms == MissionState.TwoStar || ms == MissionState.ThreeStar){
						openMissions ++;
					}
				}
			}
			
			if(openMissions >= count && Versions.Instance.TestVesrion && !GameSettings.Instance.selectBack)
			{
				ShowVersionToolTip();
			}
			
			// -1 means no mission was passed back from the result screen. The value is consumed by
			// resetting it below.
			if(ResultScreen.curMission != -1){
				MissionsInfo.CurMissionIndex = ResultScreen.curMission;
			}

			MissionInfo CurMission = MissionsInfo.CurMission;
			ResultScreen.curMission = -1;
			
			missionName.text = LocalizationManager.GetText(CurMission.sceneName + "Name");
			missionObjective.text = LocalizationManager.GetText(CurMission.sceneName + "Objective");
			missionDescription.text = LocalizationManager.GetText(CurMission.sceneName + "Desc");
			
			
			MissionState ms1 = GameSettings.Instance.GetMissionState(CurMission.sceneName);
			
			// ActiveDiffButton runs before OnDifficultySelect so that hidden difficulties stay
			// hidden.
			ActiveDiffButton();
			
			if(ms1 == MissionState.NotCompleted){
				UIButtonClick.difficultyLevel = 0;
				OnDifficultySelect();	
			}
			
			OnDifficultySelect();
			
			allStars.text = GameSettings.Instance.Stars.ToString();
			
			// OnMissionSelect reads difficultyLevel as a mission index, so this makes the
			// flag-driven selection below pick the current mission.
			UIButtonClick.difficultyLevel = MissionsInfo.CurMissionIndex;
			
			mainMenu.SetActive(false);
			
			if(GameSettings.Instance.selectNextMission || GameSettings.Instance.selectBack)
			{
				OnMissionSelect();
			}
			
			// Centres the camera on mission 0 and clamps it to x in [-23256, 14314] and y in
			// [-10662, 16104]. Clearing the flag limits this to one entry.
			if(GameSettings.Instance.selectFirstMission && Screen.width < 1200 && (float)Screen.width/(float)Screen.height > 1.4f){
				MissionsInfo.CurMissionIndex = 0;
				
				Vector3 missionPos = Mission[MissionsInfo.CurMissionIndex].transform.localPosition;
						
				mapCamera.transform.localPosition = new Vector3(missionPos.x,missionPos.y,-186655);
			
				if(mapCamera.transform.localPosition.x <= -23256){
					mapCamera.transform.localPosition = new Vector3(-23256,mapCamera.transform.localPosition.y,-186655);
				}
				if(mapCamera.transform.localPosition.x >= 14314){
					mapCamera.transform.localPosition = new Vector3(14314,mapCamera.transform.localPosition.y,-186655);
				}
						
				if(mapCamera.transform.localPosition.y >= 16104){
					mapCamera.transform.localPosition = new Vector3(mapCamera.transform.localPosition.x,16104,-186655);
				}
				if(mapCamera.transform.localPosition.y <= - 10662){
					mapCamera.transform.localPosition = new Vector3(mapCamera.transform.localPosition.x,-10662,-186655);
				}
				
				GameSettings.Instance.selectFirstMission = false;
			}
		}
	
		
		
		private void Update()
		{
			
			// On Android, the hardware back key acts like the Back button.
			if(Application.platform == RuntimePlatform.Android)
			{
				if (Input.GetKeyUp(KeyCode.Escape)){
					GoBack();  
				}
			}
			
			// A press is recorded only while the detail panel is open and the ray hits the
			// "Borders" collider.
			if(Input.GetMouseButtonDown(0) && mainMenu.activeSelf){
				Ray ray = Camera.mainCamera.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				if(Physics.Raycast(ray, out hit)){
					if(hit.collider.gameObject.name == "Borders"){
						startMousePos = Camera.mainCamera.ScreenToWorldPoint(Input.mousePosition);
					}
				}
			}
			
			// Counts as a tap if the release also hits "Borders", lies within 5 world units of the
			// press, and the info button did not fire this frame.
			if(Input.GetMouseButtonUp(0) && startMousePos != Vector3.zero){
				Ray ray = Camera.mainCamera.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				if(Physics.Raycast(ray, out hit)){
					if(hit.collider.gameObject.name == "Borders" && 
						Vector3.Distance(startMousePos,Camera.mainCamera.ScreenToWorldPoint(Input.mousePosition)) < 5 && !m_infoWindow){
	
						startMousePos = Vector3.zero;
						OnTap();
					}
				}
			}
			
			m_infoWindow = false;
		}
		
		
		/// <summary>
		/// Locks a mission block. Disabling the collider stops clicks on it, the mission and black
		/// art are hidden, and the number label shows the required stars at 0.8 alpha. The passive
		/// icon opens the tooltip when clicked. missionsCloseState is not read here.
		/// </summary>
		private void TurnMission(UIButtonClick missionButton,MissionInfo mi,bool missionsCloseState)
		{
			missionButton.GetComponent<BoxCollider>().enabled = false;
			MissionBlock mp = missionButton.GetComponent<MissionBlock>();
			mp.mission.gameObject.SetActive(false);
			mp.black.gameObject.SetActive(false);
			mp.passiveIcon.AddCallback(ShowToolTip);
			mp.number.alpha = 0.8f;
			mp.x.alpha = 0.8f;
			
			mp.number.text = mi.requireStars.ToString();
			
			
			if(mp.star != null){
				mp.star.alpha = 0.8f;
			}
			
			if(mp.missionClose != null){
				mp.missionClose.gameObject.SetActive(false);
			}
			
			if(mp.activeIcon != null){
				mp.activeIcon.gameObject.SetActive(false);
				mp.passiveIcon.gameObject.SetActive(true);
				
			}
			
		}
		
		private void OnMissionSelect()
		{
			
			// When returning via Back, CurMissionIndex was already set in Start, so the clicked
			// index is not taken.
			if(!GameSettings.Instance.selectBack){
				MissionsInfo.CurMissionIndex = UIButtonClick.difficultyLevel;	
			}
			MissionInfo curM = MissionsInfo.CurMission;
			MissionState ms = GameSettings.Instance.GetMissionState(curM.sceneName);
			
			missionName.text = LocalizationManager.GetText(curM.sceneName + "Name");
			missionObjective.text = LocalizationManager.GetText(curM.sceneName + "Objective");
			missionDescription.text = LocalizationManager.GetText(curM.sceneName + "Desc");
			
			int curMi = MissionsInfo.CurMissionIndex;
			
			Vector3 missionPos = Mission[curMi].transform.position;
						
			selectionRam.transform.position = new Vector3(missionPos.x,missionPos.y,missionPos.z-1);
			
			// Flag-driven selections move the camera first, so panel placement is deferred to
			// waitSet.
			if(GameSettings.Instance.selectNextMission || GameSettings.Instance.selectBack)
			{
				StartCoroutine(waitSet(ms));
			}else{
				if(mainMenu != null){
					
					// When the frame and camera share the same x, neither branch runs and the
					// panel keeps its position.
					if(selectionRam.transform.localPosition.x > (mapCamera.transform.localPosition.x)){
						mainMenu.transform.localPosition = new Vector3(sidePositions[0].transform.localPosition.x,sidePositions[0].transform.localPosition.y,mainMenu.transform.localPosition.z);
					}
					if(selectionRam.transform.localPosition.x < (mapCamera.transform.localPosition.x)){
						mainMenu.transform.localPosition = new Vector3(sidePositions[1].transform.localPosition.x,sidePositions[1].transform.localPosition.y,mainMenu.transform.localPosition.z);
					}
					
					leftMenu.SetActive(false);
					mainMenu.SetActive(true);
					
					if(toolTip != null){
						Destroy(toolTip);
					}
					ActiveDiffButton();
				
					// Uncompleted missions always start on difficulty 0. Others restore the stored
					// CurMissionDifficulty.
					if(ms == MissionState.NotCompleted){
						UIButtonClick.difficultyLevel = 0;
						OnDifficultySelect();	
					}else{
						UIButtonClick.difficultyLevel = (int)MissionsInfo.CurMissionDifficulty;
						OnDifficultySelect();
					}
				
				}
			}
			
			
		}
	
		
		/// <summary>
		/// Clears both flags first, then recentres the camera on the selection using Start's clamp
		/// limits, but only on screens under 1280 wide with a ratio above 1.4. It then waits 0.1 s
		/// before placing the panel against the new camera x.
		/// </summary>
		IEnumerator waitSet(MissionState ms)
		{
			if(GameSettings.Instance.selectNextMission)
			{
				GameSettings.Instance.selectNextMission = false;
			}
			if(GameSettings.Instance.selectBack)
			{
				GameSettings.Instance.selectBack = false;
			}
			
			if(Screen.width < 1280 && (float)Screen.width/(float)Screen.height > 1.4f){
				mapCamera.transform.localPosition = new Vector3(selectionRam.transform.localPosition.x,selectionRam.transform.localPosition.y,-186655);
			
				if(mapCamera.transform.localPosition.x <= -23256){
					mapCamera.transform.localPosition = new Vector3(-23256,mapCamera.transform.localPosition.y,-186655);
				}
				if(mapCamera.transform.localPosition.x >= 14314){
					mapCamera.transform.localPosition = new Vector3(14314,mapCamera.transform.localPosition.y,-186655);
				}
			
				if(mapCamera.transform.localPosition.y >= 16104){
					mapCamera.transform.localPosition = new Vector3(mapCamera.transform.localPosition.x,16104,-186655);
				}
				if(mapCamera.transform.localPosition.y <= - 10662){
					mapCamera.transform.localPosition = new Vector3(mapCamera.transform.localPosition.x,-10662,-186655);
				}
			}
			
			yield return new WaitForSeconds(0.1f);
			if(mainMenu != null){
				
				if(selectionRam.transform.localPosition.x > (mapCamera.transform.localPosition.x)){
					mainMenu.transform.localPosition = new Vector3(sidePositions[0].transform.localPosition.x,sidePositions[0].transform.localPosition.y,mainMenu.transform.localPosition.z);
				}
				// Uses <=, so an equal x places the panel at sidePositions[1].
				if(selectionRam.transform.localPosition.x <= (mapCamera.transform.localPosition.x)){
					mainMenu.transform.localPosition = new Vector3(sidePositions[1].transform.localPosition.x,sidePositions[1].transform.localPosition.y,mainMenu.transform.localPosition.z);
				}
				
				leftMenu.SetActive(false);
				mainMenu.SetActive(true);
				
				if(toolTip != null){
					Destroy(toolTip);
				}
				ActiveDiffButton();
				
				if(ms == MissionState.NotCompleted){
					UIButtonClick.difficultyLevel = 0;
					OnDifficultySelect();	
				}else{
					UIButtonClick.difficultyLevel = (int)MissionsInfo.CurMissionDifficulty;
					OnDifficultySelect();
				}
				
			}
		}
		
		
		/// <summary>
		/// Hides difficulties 1 and 2 for an uncompleted mission and shows them otherwise. After
		/// the loop, selectLevel shows activeLevel[2] until OnDifficultySelect sets it again.
		/// </summary>
		private void ActiveDiffButton()
		{
			MissionInfo curM = MissionsInfo.CurMission;
			MissionState ms = GameSettings.Instance.GetMissionState(curM.sceneName);
			
			for(int i = 1;i < 3;i ++){
				if(ms == MissionState.NotCompleted){
					difListOff[i].gameObject.SetActive(false);
					difListLabel[i].enabled = false;
					diffListStars[i].enabled = false;
					
					selectLevel.material = new Material(selectLevel.material);
					selectLevel.mainTexture = activeLevel[i];
				}else if(ms != MissionState.NotCompleted){
					difListOff[i].gameObject.SetActive(true);
					difListLabel[i].enabled = true;
					diffListStars[i].enabled = true;
					
					selectLevel.material = new Material(selectLevel.material);
					selectLevel.mainTexture = activeLevel[i];
				}
			}
		}
		
		/// <summary>
		/// Clears any pending press, dims every difficulty to 0.5 alpha, then highlights the
		/// selected one and hides its button. difficultyLevel must be a valid index into the
		/// difficulty lists and into the mission's reward array. For example, difficulty 1 shows "$
		/// " plus reward[1].
		/// </summary>
		private void OnDifficultySelect()
		{
			startMousePos = Vector3.zero;
			
			MissionInfo curM = MissionsInfo.CurMission;
			MissionState ms = GameSettings.Instance.GetMissionState(curM.sceneName);
			
			for(int i = 0;i < difListOff.Count;i ++){
				if(ms != MissionState.NotCompleted){
					difListOff[i].gameObject.SetActive(true);
				}
				
				difListLabel[i].alpha = 0.5f;
				diffListStars[i].alpha = 0.5f;
			}
			
			difListOff[UIButtonClick.difficultyLevel].gameObject.SetActive(false);
			difListLabel[UIButtonClick.difficultyLevel].alpha = 1.0f;
			diffListStars[UIButtonClick.difficultyLevel].alpha = 1.0f;
			
			selectLevel.material = new Material(selectLevel.material);
			selectLevel.mainTexture = activeLevel[UIButtonClick.difficultyLevel];
			
			MissionsInfo.CurMissionDifficulty = (MissionDifficulty)UIButtonClick.difficultyLevel;	
	
			rewardValue.text = "$ " + Mission[MissionsInfo.CurMissionIndex].GetComponent<MissionBlock>().reward[UIButtonClick.difficultyLevel].ToString();
		}
		
		
		/// <summary>
		/// Does nothing while a tooltip exists. The two conditions are exact opposites, so one
		/// branch runs. Scale is 10424.32 × width/1024, fixed at 7818.24 below 800 pixels wide. The
		/// tooltip is parented to the map camera at local (0, 0, 10000), then OnTap closes the
		/// panel.
		/// </summary>
		private void ShowToolTip()
		{
			
			if(toolTip == null){
				
				if(openMissions >= count && Versions.Instance.TestVesrion)
				{
					ShowVersionToolTip();
					return;
				}
				
				if(openMissions < count || !Versions.Instance.TestVesrion)
				{
					Vector3 pos =  new Vector3(-8639.043f,-471.374f,108794.6f);
					
					float coeff = (float) Screen.width/1024;
					
					Vector3 scale = new Vector3(10424.32f * coeff,10424.32f * coeff,10424.32f * coeff);
					
					if(Screen.width < 800){
						scale = new Vector3(7818.24f,7818.24f,7818.24f);
					}
					
					toolTip = Instantiate(toolTipWindow) as GameObject;
					toolTip.gameObject.transform.parent = mapCamera.gameObject.transform;
					pos = new Vector3(0,0,10000);
					
					toolTip.transform.localPosition = pos;
					
					toolTip.transform.localScale = scale;
					
					
					TutorialTextWindow ttw = toolTip.GetComponent<TutorialTextWindow>();
				
					ttw.TitleText.text = LocalizationManager.GetText("TTcmtitle 1");
					ttw.Text.text = LocalizationManager.GetText("TTcmtext 1");
				
					OnTap();
				}
			}
		}
		
		/// <summary>
		/// Same placement as ShowToolTip but with the version prefab, scaled 120 × width/1024, or
		/// 90 below 800 pixels wide.
		/// </summary>
		private void ShowVersionToolTip(){
		
			if(toolTip == null){
				
				Vector3 pos =  new Vector3(-8639.043f,-471.374f,108794.6f);
					
				float coeff = (float) Screen.width/1024;
					
				Vector3 scale = new Vector3(120 * coeff,120 * coeff,120 * coeff);
					
				if(Screen.width < 800){
					scale = new Vector3(90,90,90);
				}
					
				toolTip = Instantiate(versionToolTip) as GameObject;
				toolTip.gameObject.transform.parent = mapCamera.gameObject.transform;
				pos = new Vector3(0,0,10000);
					
				toolTip.transform.localPosition = pos;
				
				toolTip.transform.localScale = scale;
				
				OnTap();
			}
		}
		
		private void InfoClick()
		{
			m_infoWindow = true;
		}
		
		/// <summary>
		/// touchC makes repeated presses during loading trigger only one scene load.
		/// </summary>
		private void GoBack()
		{
			if (touchC == 0){
				touchC++;
				Application.LoadLevel("StartScene");
	            
			}
		}
		
		
	
		/// <summary>
		/// Acts only when Next.GetM_DestScale() returns Vector3.zero. It swaps the panel back to
		/// the left menu and moves the selection frame away.
		/// </summary>
		private void OnTap()
		{
			if(Next.GetM_DestScale() == Vector3.zero){
				leftMenu.SetActive(true);
				mainMenu.SetActive(false);
				selectionRam.transform.localPosition = new Vector3(0,0,50000);
			}
		}
		
		/// <summary>
		/// Clears the pending press. The same one-shot counter as GoBack guards the load.
		/// </summary>
		void GoNext()
		{
			startMousePos = Vector3.zero;
			if (touchC == 0){
				touchC++;
				Application.LoadLevel("ChooseUnitsScene");
			}
		
		}
	}
		
}
