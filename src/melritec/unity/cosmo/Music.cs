/*
 * Music keeps the last awakened instance in a static and replaces the fade-in with a linear ramp
 * toward the saved music volume. OptionsWindows runs the settings screen. Its Start wires button
 * callbacks, localizes texts, reads saved slider positions from PlayerPrefs, syncs checkbox and
 * slider visuals through TurnOffMusic and TurnOffSound, and only then hooks the slider change
 * events. Music and effect volumes live in GameSettings, where minVolume rather than zero marks
 * the muted state. Handlers compare the shared static UIButtonClick.difficultyLevel against fixed
 * values (10, 11, a language index) and reset it to 0 after use. Closing the window or changing
 * language writes the volumes back to PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using melritec.unity.NGUI.Use;
using melritec.unity.NGUI;

namespace melritec.unity.cosmo
{
public class Music : BaseMusic
{
    public static Music Instance;

    /// <summary>
    /// Base setup runs first; the last instance to awaken becomes the static Instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        Instance = this;
    }

    protected override IEnumerator FadeIn()
    {
        // Volume is elapsed time divided by 10, capped at the target, so a target of 0.5 is
        // reached after about 5 seconds and 1.0 after about 10. If the volume already meets the
        // target, the loop never runs.
        float fTimeCounter = 0;

        while (m_CurMusic.volume < GameSettings.soundVolume)
        {
            fTimeCounter += Time.deltaTime;
            m_CurMusic.volume = Mathf.Min(fTimeCounter / 10f, GameSettings.soundVolume);
            yield return new WaitForSeconds(Time.deltaTime);
        }
    }
}

public class OptionsWindows : MonoBehaviour
{
	public static OptionsWindows Instance;
	
	public melritec.unity.NGUI.Interaction.UISlider musicSlide;
	public melritec.unity.NGUI.Interaction.UISlider soundSilde;
		 
	public melritec.unity.NGUI.Use.UITexture musicCheckbox;
	public Texture musicCheckboxOff;
	public Texture musicCheckboxOn;
	
	public melritec.unity.NGUI.Use.UITexture soundCheckbox;
	public Texture soundCheckboxOff;
	public Texture soundCheckboxOn;
	
	public melritec.unity.NGUI.Use.UITexture box;
	public Texture boxOn;
	public Texture boxOff;
	
	public melritec.unity.NGUI.UI.UISprite title;
	
	public melritec.unity.NGUI.Use.UITexture LeftMusic;
	public melritec.unity.NGUI.Use.UITexture LeftSound;
	
	public melritec.unity.NGUI.Use.UIButtonClick close;
	
	public melritec.unity.NGUI.Use.UIButtonClick HeyzapButton;
	
	/// <summary>
	/// Indexed by ActiveSound callers: 1 and 0 are the on foreground and thumb, 3 and 2 the off
	/// ones, 4 and 5 the on and off left textures. At least six entries are required.
	/// </summary>
	public List<Texture> musicSliderList = new List<Texture>();
	/// <summary>
	/// Static so TryVibrate can read it without a window instance.
	/// </summary>
	public static bool EnableVibro = false;
	
	public List<melritec.unity.NGUI.Use.UIButtonClick> LanguageClick = new List<melritec.unity.NGUI.Use.UIButtonClick>();
	
	public List<melritec.unity.NGUI.UI.UILabel> names = new List<melritec.unity.NGUI.UI.UILabel>();
	/// <summary>
	/// Parallel to names and indexed by LocalizationManager.CurrentLanguage in
	/// SelectActiveLanguageName.
	/// </summary>
	public List<GameObject> actives = new List<GameObject>();
	public List<melritec.unity.NGUI.UI.UILabel> labels = new List<melritec.unity.NGUI.UI.UILabel>();
	private AudioSource music;
	
	private float volumeS;
	private float volumeE;
	
	/// <summary>
	/// Stands in for zero as the "muted" marker that the toggle logic tests for with exact
	/// equality.
	/// </summary>
	private float minVolume = 0.0001f;
	
	
	void Start(){
		Instance = this;
		// Copies the material before changing its texture, so widgets sharing the original
		// material keep their look.
		box.material = new Material(box.material);
		box.material.mainTexture = boxOff;
		
		
		melritec.unity.NGUI.Use.UIButtonClick musicbutton = musicCheckbox.GetComponent<melritec.unity.NGUI.Use.UIButtonClick>();	
		musicbutton.AddCallback (TurnOffMusic);
		
		musicbutton = soundCheckbox.GetComponent<melritec.unity.NGUI.Use.UIButtonClick>();	
		musicbutton.AddCallback (TurnOffSound);
		
		musicbutton = box.GetComponent<melritec.unity.NGUI.Use.UIButtonClick>();	
		// The vibration toggle only gets a callback on devices that report vibration support.
		if (SystemInfo.supportsVibration)
		{	
        	musicbutton.AddCallback (TurnVibrate);
		}
        
        foreach (melritec.unity.NGUI.Use.UIButtonClick languageButton in LanguageClick )
		{
			languageButton.AddCallback (Change);
		}
		
        melritec.unity.NGUI.Use.UITexture tex1 = close.GetComponent<melritec.unity.NGUI.Use.UITexture>();
		tex1.material = new Material(tex1.material);
		tex1.mainTexture = LocalizationManager.GetTexture("Button - Back");
        close.AddCallback(OnClose);
		
		LocalizationManager.GetSprite(title, "Title - Settings_");
		labels[0].text = LocalizationManager.GetText("OptionsMusic");
		labels[1].text = LocalizationManager.GetText("OptionsSound");
		labels[2].text = LocalizationManager.GetText("OptionsEffect");
		SelectActiveLanguageName();
		
		PrefabsLibrary.Instance.AtlasReplace();
		
		// Requires a scene object named MusicPrefab that carries an AudioSource.
		music = GameObject.Find("MusicPrefab").GetComponent<AudioSource>();
		
		volumeS = PlayerPrefs.GetFloat("soundVolumeVal");
		volumeE = PlayerPrefs.GetFloat("effectVolumeVal");
		// PlayerPrefs.GetFloat returns 0 for a missing key, so a 0 here is treated as "nothing
		// saved" and the GameSettings value is used instead.
		if (volumeS == 0)
		{
			musicSlide.sliderValue = GameSettings.soundVolume;
		}
		else
		{
			musicSlide.sliderValue = volumeS;
		}
		if (volumeE == 0)
		{
			soundSilde.sliderValue = GameSettings.effectVolume;
		}
		else
		{
			soundSilde.sliderValue = volumeE;
		}
		
		// Visuals are synced before onValueChange is subscribed. Assigning the slider values above
		// therefore cannot reach SoundValue or MusicValue through this subscription.
		TurnOffMusic();	
		TurnOffSound();

		soundSilde.onValueChange += SoundValue;
		musicSlide.onValueChange += MusicValue;

	}

	/// <summary>
	/// Ignores the passed value and reads the slider directly. A result of 0 is replaced by
	/// minVolume, so dragging to zero lands in the muted state that TurnOffSound recognises.
	/// </summary>
	private void SoundValue(float val)
	{
		if (soundSilde.enabled)
		{
			GameSettings.effectVolume = soundSilde.sliderValue;	
		}
		
		if (GameSettings.effectVolume == 0f)
		{
			GameSettings.effectVolume = minVolume;		
		}
		
		melritec.unity.NGUI.Interaction.UIButtonSound.volumeAll = GameSettings.effectVolume;
	}	
	
	private void MusicValue(float val)
	{
		// While the slider is disabled, meaning muted, the music volume is restored from
		// GameSettings instead of from the slider.
		if (musicSlide.enabled && music != null)
		{
		  music.volume = musicSlide.sliderValue;	
	      GameSettings.soundVolume = music.volume;
		}
		else
		{
			music.volume = GameSettings.soundVolume;
		}
		
		if (GameSettings.soundVolume == 0f)
		{
			GameSettings.soundVolume = minVolume;		
		}
	}
	
	
	
	private void TurnOffMusic()
	{

		
		// When the shared value is 10, this call toggles the music. For example, a soundVolume of
		// 0.7 becomes minVolume and shows the off textures, while minVolume becomes the slider's
		// value and shows the on textures. The value is reset to 0 so later calls only sync
		// visuals.
		if (melritec.unity.NGUI.Use.UIButtonClick.difficultyLevel == 10)
		{
						audio.volume = GameSettings.effectVolume;
						audio.Play();
			
			if (GameSettings.soundVolume != minVolume)
			{
				GameSettings.soundVolume = minVolume;
				ActiveSound(musicCheckbox, musicSlide, musicCheckboxOff, musicSliderList[3], musicSliderList[2], false, LeftMusic, musicSliderList[5]);
			}
			else
			{
				GameSettings.soundVolume = musicSlide.sliderValue;
				ActiveSound(musicCheckbox, musicSlide, musicCheckboxOn, musicSliderList[1], musicSliderList[0], true, LeftMusic, musicSliderList[4]);
			}

			melritec.unity.NGUI.Use.UIButtonClick.difficultyLevel = 0;
			
		}
		else
		{
			// Sync-only path, used from Start: it shows on or off to match the stored volume
			// without changing it.
			if ( GameSettings.soundVolume == minVolume)
			{
				ActiveSound(musicCheckbox, musicSlide, musicCheckboxOff, musicSliderList[3], musicSliderList[2], false, LeftMusic, musicSliderList[5]);
			}
			else
			{
				ActiveSound(musicCheckbox, musicSlide, musicCheckboxOn, musicSliderList[1], musicSliderList[0], true, LeftMusic, musicSliderList[4]);
			}
		}
		music.volume = GameSettings.soundVolume;
	}
	
	private void TurnOffSound()
	{
		// Same toggle-or-sync scheme as TurnOffMusic, keyed on 11 and applied to the effect volume
		// and its own checkbox.
		if (melritec.unity.NGUI.Use.UIButtonClick.difficultyLevel == 11)
		{
						audio.volume = GameSettings.effectVolume;
						audio.Play();
			
			if (GameSettings.effectVolume != minVolume)
			{					
				GameSettings.effectVolume = minVolume;
				ActiveSound(soundCheckbox, soundSilde, soundCheckboxOff, musicSliderList[3], musicSliderList[2], false, LeftSound, musicSliderList[5]);
			}
			else
			{		
				GameSettings.effectVolume = soundSilde.sliderValue;
				ActiveSound(soundCheckbox, soundSilde, soundCheckboxOn, musicSliderList[1], musicSliderList[0], true, LeftSound, musicSliderList[4]);
			}

			melritec.unity.NGUI.Use.UIButtonClick.difficultyLevel = 0;
			
		}
		else
		{
			if (GameSettings.effectVolume == minVolume)
			{
				ActiveSound(soundCheckbox, soundSilde, soundCheckboxOff, musicSliderList[3], musicSliderList[2], false, LeftSound, musicSliderList[5]);
					
			}
			else
			{
				ActiveSound(soundCheckbox, soundSilde, soundCheckboxOn, musicSliderList[1], musicSliderList[0], true, LeftSound, musicSliderList[4]);
			}
		}
	
		melritec.unity.NGUI.Interaction.UIButtonSound.volumeAll = GameSettings.effectVolume;
	}
	
	/// <summary>
	/// Enabling or disabling the slider and both of its colliders stops a muted slider from being
	/// dragged. Each texture change first copies that widget's material.
	/// </summary>
	private void ActiveSound(melritec.unity.NGUI.Use.UITexture mainObject, melritec.unity.NGUI.Interaction.UISlider slider, Texture checkboxTexture, Texture foregroundTexture, Texture thumbTexture, bool turnOn, melritec.unity.NGUI.Use.UITexture leftTexture, Texture textureLeft)
	{
		slider.enabled = turnOn;
		slider.GetComponent<BoxCollider>().enabled = turnOn;
		slider.thumb.GetComponent<BoxCollider>().enabled = turnOn;
		 
		mainObject.material = new Material(mainObject.material);
				mainObject.mainTexture = checkboxTexture;
				
		melritec.unity.NGUI.Use.UITexture tex = slider.foreground.GetComponent<melritec.unity.NGUI.Use.UITexture>();
				tex.material = new Material(tex.material);
				tex.mainTexture = foregroundTexture;
				
		tex = slider.thumb.GetComponent<melritec.unity.NGUI.Use.UITexture>();
					tex.material = new Material(tex.material);
					tex.mainTexture = thumbTexture;
		leftTexture.material = new Material(leftTexture.material);
		leftTexture.mainTexture = textureLeft;
	}
	
	/// <summary>
	/// Uses the checkbox's current texture as the on/off state. It vibrates once when switched on
	/// as feedback.
	/// </summary>
	private void TurnVibrate()
	{
		audio.volume = GameSettings.effectVolume;
		audio.Play();
		
		if (box.mainTexture == boxOff)
		{
			box.mainTexture = boxOn;
			EnableVibro = true;
			Handheld.Vibrate();
		}
		else
		{
			box.mainTexture = boxOff;
			EnableVibro = false;
		}
	}
	
	private void SelectActiveLanguageName()
	{
		int index = LocalizationManager.CurrentLanguage;
		// Dims every name to 0.3 and hides every marker, then highlights the current language,
		// which must be a valid index into both lists.
		for(int i=0; i<actives.Count; i++)
		{
			names[i].alpha = 0.3f;
			actives[i].gameObject.SetActive(false);
		}
		names[index].alpha = 1f;
		actives[index].gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Saves both the effective volumes, which may be minVolume, and the raw slider positions;
	/// Start reads back the latter.
	/// </summary>
	private void OnExit()
	{
		PlayerPrefs.SetFloat("soundVolume", GameSettings.soundVolume);
		PlayerPrefs.SetFloat("effectVolume", GameSettings.effectVolume);
		PlayerPrefs.SetFloat("soundVolumeVal",  musicSlide.sliderValue);
		PlayerPrefs.SetFloat("effectVolumeVal", soundSilde.sliderValue);
	}
	
	private void Change()
	{
		// Uses the shared value as a language index and does nothing when it already matches.
		// Otherwise it saves settings and reloads StartScene with settingsWindow set, so the
		// window can come back.
		if (LocalizationManager.CurrentLanguage != melritec.unity.NGUI.Use.UIButtonClick.difficultyLevel)
		{
			LocalizationManager.CurrentLanguage = melritec.unity.NGUI.Use.UIButtonClick.difficultyLevel;
			PlayerPrefs.SetInt("currentLanguage", melritec.unity.NGUI.Use.UIButtonClick.difficultyLevel);
			StartScene.settingsWindow = true;
			
			OnExit();
			Application.LoadLevel("StartScene");
		}
	}
	
	/// <summary>
	/// Saves settings, clears the shared value so no later handler reacts to a stale one, and
	/// destroys the whole window object.
	/// </summary>
	public void OnClose(){
		
		OnExit();
		
		StartScene.settingsWindow = false;
		melritec.unity.NGUI.Use.UIButtonClick.difficultyLevel = 0;
        Destroy(gameObject);
			
    }
	
	/// <summary>
	/// Static helper for other code; vibrates only when the player enabled it and the device
	/// supports it.
	/// </summary>
	public static void TryVibrate()
	{
		if (OptionsWindows.EnableVibro && SystemInfo.supportsVibration)
		{
			Handheld.Vibrate();
		}
	}
}
}
