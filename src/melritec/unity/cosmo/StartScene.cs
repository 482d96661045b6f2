/*
 * Runs the main menu. Awake registers Instance, destroys any leftover mission-select or
 * achievement window and creates the persistent singletons. Start gives each button its own
 * localized texture, shows Play or Continue depending on whether a game can be restored, and wires
 * the handlers. Debug builds also show buttons that clear or grant saved progress in PlayerPrefs.
 */
using System;
using System.Runtime.CompilerServices;
using melritec.unity.cosmo.achivements;
using melritec.unity.NGUI.Use;
using UnityEngine;

namespace melritec.unity.cosmo
{
  public class StartScene : MonoBehaviour
  {
    public static StartScene Instance;
    public static bool settingsWindow;
    public GameObject settingsPrefab;
    public GameObject prefabsLibraryPrefab;
    public GameObject MusicPrefab;
    public GameObject LevelLoaderPrefab;
    public GameObject AchivePrefab;
    public GameObject achivementList;
    public GameObject settings;
    public GameObject parent;
    public UIButtonClick Play;
    public UIButtonClick Continue;
    public UIButtonClick Achivements;
    public UIButtonClick Settings;
    public UIButtonClick HelpB;
    public UIButtonClick Exit;
    public UIButtonClick DeletAllUpgrades;
    public UIButtonClick DeleteAllStars;
    public UIButtonClick GivedMoney;
    public UIButtonClick GiveAllStart;
    public UIButtonClick BuyButton;
    public bool tVesrion;
    public int missionsOpen = 20;
    private int touchC;

    /// <summary>
    /// Awake runs before Start, which reads GameSettings.Instance and Versions.Instance.
    /// PrefabsLibraryGO is created before the last two calls because they take their prefabs from
    /// PrefabsLibrary.Instance.
    /// </summary>
    private void Awake()
    {
      StartScene.Instance = this;
      // Destroying a window's parent object removes the whole window hierarchy along with it.
      if (SelectMission_Demo.Instance != null)
        UnityEngine.Object.Destroy(SelectMission_Demo.Instance.parent);
      if (AchivementWindow.Instance != null)
        UnityEngine.Object.Destroy(AchivementWindow.Instance.parent);
      Utils.InitLog();
      // A timeout of -1 keeps the device screen from sleeping.
      Screen.sleepTimeout = -1;
      Utils.createSingleton("GameSettingsGO", this.settingsPrefab);
      Utils.createSingleton("MusicPrefab", this.MusicPrefab);
      Utils.createSingleton("LevelLoaderPrefab", this.LevelLoaderPrefab);
      Utils.createSingleton("PrefabsLibraryGO", this.prefabsLibraryPrefab);
      Utils.createSingleton("AchivePrefab", PrefabsLibrary.Instance.AchivePrefab);
      Utils.createSingleton("Versions", PrefabsLibrary.Instance.Versions);
    }

    private void Update()
    {
      // On Android, the back (Escape) key closes an open options window, or quits when none is
      // open.
      if (Application.platform != RuntimePlatform.Android || !Input.GetKeyUp(KeyCode.Escape))
        return;
      if (OptionsWindows.Instance == null)
        this.GoExit();
      else
        OptionsWindows.Instance.OnClose();
    }

    private void Start()
    {
      // Each button's material is replaced by its own copy before the localized texture is set, so
      // the buttons stop sharing one material instance.
      this.Play.GetComponent<UITexture>().material = new Material(this.Play.GetComponent<UITexture>().material);
      this.Play.GetComponent<UITexture>().mainTexture = LocalizationManager.GetTexture("Button - Play_sm");
      this.Continue.GetComponent<UITexture>().material = new Material(this.Continue.GetComponent<UITexture>().material);
      this.Continue.GetComponent<UITexture>().mainTexture = LocalizationManager.GetTexture("Button - Continue");
      this.Achivements.GetComponent<UITexture>().material = new Material(this.Achivements.GetComponent<UITexture>().material);
      this.Achivements.GetComponent<UITexture>().mainTexture = LocalizationManager.GetTexture("Button - Achievements");
      this.Settings.GetComponent<UITexture>().material = new Material(this.Settings.GetComponent<UITexture>().material);
      this.Settings.GetComponent<UITexture>().mainTexture = LocalizationManager.GetTexture("Button - Settings");
      this.HelpB.GetComponent<UITexture>().material = new Material(this.HelpB.GetComponent<UITexture>().material);
      this.HelpB.GetComponent<UITexture>().mainTexture = LocalizationManager.GetTexture("Button - Help");
      this.Exit.GetComponent<UITexture>().material = new Material(this.Exit.GetComponent<UITexture>().material);
      this.Exit.GetComponent<UITexture>().mainTexture = LocalizationManager.GetTexture("Button - Exit");
      // With a game to restore, Play is hidden and Continue gets GoContinue; otherwise Continue is
      // hidden and Play gets GoPlay.
      if (GameSettings.Instance.IsGameToRestore)
      {
        this.Play.gameObject.SetActive(false);
        this.Continue.AddCallback(new UIButtonClick.MouseUpClickHeadler(this.GoContinue));
      }
      else
      {
        this.Continue.gameObject.SetActive(false);
        this.Play.AddCallback(new UIButtonClick.MouseUpClickHeadler(this.GoPlay));
      }
      this.HelpB.AddCallback(new UIButtonClick.MouseUpClickHeadler(this.GoHelp));
      this.Achivements.AddCallback(new UIButtonClick.MouseUpClickHeadler(this.GoAchivements));
      this.Settings.AddCallback(new UIButtonClick.MouseUpClickHeadler(this.GoSettings));
      this.Exit.AddCallback(new UIButtonClick.MouseUpClickHeadler(this.GoExit));
      this.BuyButton.AddCallback(new UIButtonClick.MouseUpClickHeadler(this.Buy));
      // Test versions show the buy button's parent panel and lift the text. Below 800 pixels wide,
      // that panel moves to x = -405 and keeps its y and z.
      if (Versions.Instance.TestVesrion)
      {
        this.BuyButton.gameObject.transform.parent.gameObject.SetActive(true);
        this.GetComponent<SizeStartScene>().text.gameObject.GetComponent<melritec.unity.NGUI.UI.UIAnchor>().relativeOffset.y = 0.12f;
        if (Screen.width < 800)
          this.BuyButton.gameObject.transform.parent.gameObject.transform.localPosition = new Vector3(-405f, this.BuyButton.gameObject.transform.parent.gameObject.transform.localPosition.y, this.BuyButton.gameObject.transform.parent.gameObject.transform.localPosition.z);
      }
      this.DeletAllUpgrades.AddCallback(new UIButtonClick.MouseUpClickHeadler(this.DeleteUpgrades));
      this.DeleteAllStars.AddCallback(new UIButtonClick.MouseUpClickHeadler(this.DeleteStar));
      this.GivedMoney.AddCallback(new UIButtonClick.MouseUpClickHeadler(this.GiveMoney));
      this.GiveAllStart.AddCallback(new UIButtonClick.MouseUpClickHeadler(this.GiveStars));
      // The four progress buttons are wired in every build but are hidden outside debug builds.
      if (!Debug.isDebugBuild)
      {
        this.DeletAllUpgrades.gameObject.SetActive(false);
        this.DeleteAllStars.gameObject.SetActive(false);
        this.GivedMoney.gameObject.SetActive(false);
        this.GiveAllStart.gameObject.SetActive(false);
      }
      // The static settingsWindow flag opens settings as soon as the menu starts, and it is not
      // cleared here.
      if (!StartScene.settingsWindow)
        return;
      this.GoSettings();
    }

    public void GoPlay()
    {
      // touchC is never reset in this class. After the first tap that gets through, GoPlay,
      // GoAchivements and GoContinue's fallback all return at once, so a double tap cannot load a
      // scene twice.
      if (this.touchC != 0)
        return;
      ++this.touchC;
      GameSettings.Instance.selectFirstMission = true;
      Application.LoadLevel("SelectMission");
    }

    public void GoContinue()
    {
      // A saved state restores that mission and difficulty without checking touchC; without one,
      // this behaves like GoPlay.
      if (GameSettings.Instance.IsSavedGameState)
      {
        MissionsInfo.RestoreMission(GameSettings.Instance.SavedMissionName, (MissionDifficulty) GameSettings.Instance.SavedMissionDifficulty);
      }
      else
      {
        if (this.touchC != 0)
          return;
        ++this.touchC;
        GameSettings.Instance.selectFirstMission = true;
        Application.LoadLevel("SelectMission");
      }
    }

    public void GoExit()
    {
      Application.Quit();
    }

    public void GoHelp()
    {
    }

    public void GoAchivements()
    {
      if (this.touchC != 0)
        return;
      ++this.touchC;
      Application.LoadLevel("Achivement");
    }

    public void GoSettings()
    {
      // The x position is 3785 instead of 3875 on screens at most 480 pixels wide. Setting
      // localPosition after parenting makes the position relative to parent rather than to the
      // world.
      float x = 3875f;
      if (Screen.width <= 480)
        x = 3785f;
      Vector3 position = new Vector3(x, -665.1369f, 2484.8674f);
      GameObject instance = UnityEngine.Object.Instantiate(this.settings, position, Quaternion.identity) as GameObject;
      instance.transform.parent = this.parent.transform;
      instance.transform.localPosition = position;
    }

    public void Buy()
    {
      Application.OpenURL(Versions.appMarketURL);
    }

    private void DeleteUpgrades()
    {
      for (int index = 0; index < 9; ++index)
        PlayerPrefs.DeleteKey("unit_ul_" + index);
      PlayerPrefs.DeleteKey("TutorialState");
      PlayerPrefs.DeleteKey("GUITutorialState");
      // Deletes GUITutorialVisit0, GUITutorialVisit1 and so on, stopping at the first missing
      // index, so keys stored after a gap stay.
      for (int index = 0; PlayerPrefs.HasKey("GUITutorialVisit" + index); ++index)
        PlayerPrefs.DeleteKey("GUITutorialVisit" + index);
      // GameSettingsGO is destroyed, its prefab entry is removed from Utils.ObjectInstance, and
      // createSingleton runs again, so the settings object is rebuilt after the keys are gone.
      UnityEngine.Object.Destroy(GameObject.Find("GameSettingsGO"));
      Utils.ObjectInstance.Remove(this.settingsPrefab);
      Utils.createSingleton("GameSettingsGO", this.settingsPrefab);
    }

    private void DeleteStar()
    {
      // Clears the name and state keys of missions m1 to m20 and the mission count, then rebuilds
      // settings the same way DeleteUpgrades does.
      for (int index = 1; index <= 20; ++index)
      {
        PlayerPrefs.DeleteKey("m" + index + "_name");
        PlayerPrefs.DeleteKey("m" + index + "_state");
      }
      PlayerPrefs.DeleteKey("missions_count");
      UnityEngine.Object.Destroy(GameObject.Find("GameSettingsGO"));
      Utils.ObjectInstance.Remove(this.settingsPrefab);
      Utils.createSingleton("GameSettingsGO", this.settingsPrefab);
    }

    private void GiveMoney()
    {
      GameSettings.Instance.AddMoney(20000000);
    }

    private void GiveStars()
    {
      for (int index = 1; index <= 20; ++index)
        GameSettings.Instance.SetMissionState("mission" + index, MissionState.ThreeStar);
    }
  }
}
