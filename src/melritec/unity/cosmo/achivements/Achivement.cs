/*
 * Tracks persistent achievement counters and opens a pop-up window when one reaches its target.
 * Assigning to a counter property adds the value to a total stored in PlayerPrefs and compares it
 * with the reachValue of a fixed slot in allAchivements. Unlocks during play go onto achivStack;
 * only the first one pushed opens a window at once, and AchivementManager.OnClose pops and shows
 * the rest. Unlocks in the unit-selection scene open their window directly. Start restores every
 * counter from PlayerPrefs and marks each achievement open or not through CheckAchivements.
 */
using melritec.unity.cosmo.chooseUnitsScene;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace melritec.unity.cosmo.achivements
{
	public class Achivement : MonoBehaviour
	{
		/// <summary>
		/// Set in Awake; AchivementManager reaches the tracker and its stack through it.
		/// </summary>
		public static Achivement Instance;
		
		private int m_killedUnitsCount;
		/// <summary>
		/// Assigning n adds n to the kill total, saves it under killedUnits and tests the first
		/// three slots of allAchivements. An exact match is needed, so a tier fires only when the
		/// total lands exactly on its reachValue.
		/// </summary>
		public int killedUnits
		{
			get
			{
				return 0;
			}
			set
			{
				m_killedUnitsCount += value;
				PlayerPrefs.SetInt("killedUnits", m_killedUnitsCount);
				for(int i = 0; i < 3; i ++)
				{
					if(m_killedUnitsCount == allAchivements[i].reachValue)
					{
						allAchivements[i].SetBonusValue(allAchivements[i].achiveValue);
						achivStack.Push(allAchivements[i]);
						// A count of 1 means no window is showing yet, so this unlock opens one
						// now; otherwise OnClose shows it later.
						if(achivStack.Count == 1)
						{
                            AchivementType next = achivStack.Peek();
							StartCoroutine(ShowScreen(next.achivementName, next.reachValue.ToString(), next.texture));
						}
						Show(allAchivements[i].reachValue + " units "  + allAchivements[i].gameObject.name);
					}
				}
			}
		}
		
		/// <summary>
		/// Each setter below names its slot in allAchivements and a PlayerPrefs key spelled like
		/// its field; CheckAchivements reads the same key into the same slot.
		/// </summary>
		private int m_killedUnitsWithFighter;
		public int killedUnitsFighter
		{
			get
			{
				return 0;
			}
			set
			{
				ShowInGame(m_killedUnitsWithFighter, value, "m_killedUnitsWithFighter", allAchivements[3]);
			}
		}
		
		private int m_killedUnitsWithArt;
		public int killedUnitsArt
		{
			get
			{
				return 0;
			}
			set
			{
				ShowInGame(m_killedUnitsWithArt, value, "m_killedUnitsWithArt", allAchivements[5]);
			}
		}
		
		private int m_killedUnitsWithCaptain;
		public int killedUnitsCaptain
		{
			get
			{
				return 0;
			}
			set
			{
				ShowInGame(m_killedUnitsWithCaptain, value, "m_killedUnitsWithCaptain", allAchivements[6]);
			}
		}
		
		private int m_killedUnitsWithBackShoot;
		public int killedUnitsBackShoot
		{
			get
			{
				return 0;
			}
			set
			{
				ShowInGame(m_killedUnitsWithBackShoot, value, "m_killedUnitsWithBackShoot", allAchivements[4]);
			}
		}
		
		private int m_collector;
		public int collectBonus
		{
			get
			{
				return 0;
			}
			set
			{
				ShowInGame(m_collector, value, "m_collector", allAchivements[11]);
			}
		}
		
		private int m_buy;
		public int buyPower
		{
			get
			{
				return 0;
			}
			set
			{
				ShowInGame(m_buy, value, "m_buy", allAchivements[12]);
			}
		}
		
		private int m_missionsComplete;
		public int completeMissions
		{
			get
			{
				return 0;
			}
			set
			{
				ShowInGame(m_missionsComplete, value, "m_missionsComplete", allAchivements[9]);
			}
		}
		
		private int m_missionsCompleteWithoutLost;
		public int completeMissionsWithoutLost
		{
			get
			{
				return 0;
			}
			set
			{
				ShowInGame(m_missionsCompleteWithoutLost, value, "m_missionsCompleteWithoutLost", allAchivements[10]);
			}
		}
		
		private int m_firstUpgradeCount;
		public int firstUpgradeUnit
		{
			get
			{
				return 0;
			}
			set
			{
				ShowInChooseUnits(m_firstUpgradeCount, value, "m_firstUpgradeCount", allAchivements[7]);
			}
		}
		
		private int m_allUnitsUpgradeCount;
		public int allUpgradeUnit
		{
			get
			{
				return 0;
			}
			set
			{
				ShowInChooseUnits(m_allUnitsUpgradeCount, value, "m_allUnitsUpgradeCount", allAchivements[8]);
			}
		}
		private int m_teleportation;
		public int teleport
		{
			get
			{
				return 0;
			}
			set
			{
				ShowInGame(m_teleportation, value, "m_teleportation", allAchivements[13]);
			}
		}
		private int m_bomb;
		public int bomb
		{
			get
			{
				return 0;
			}
			set
			{
				ShowInGame(m_bomb, value, "m_bomb", allAchivements[14]);
			}
		}
		private int m_hostage;
		public int hostageMake
		{
			get
			{
				return 0;
			}
			set
			{
				ShowInGame(m_hostage, value, "m_hostage", allAchivements[15]);
			}
		}
		
		private int m_caravan;
		public int caravan
		{
			get
			{
				return 0;
			}
			set
			{
				ShowInGame(m_caravan, value, "m_caravan", allAchivements[16]);
			}
		}
		
		private int m_g;
		/// <summary>
		/// Uses at-or-above instead of an exact match, with the m_gOpen flag in PlayerPrefs
		/// preventing a second unlock, since one addition can jump past the target. Example:
		/// reachValue 1000, total 950, add 100 gives 1050, which unlocks and sets the flag.
		/// </summary>
		public int earnedMoney
		{
			get
			{
				return 0;
			}
			set
			{
				m_g += value;
				PlayerPrefs.SetInt("m_g", m_g);
				if(PlayerPrefs.GetInt("m_gOpen") == 0)
				{
					if(m_g >= allAchivements[17].reachValue)
					{
						allAchivements[17].SetBonusValue(allAchivements[17].achiveValue);
						PlayerPrefs.SetInt("m_gOpen", 1);
						achivStack.Push(allAchivements[17]);
						if(achivStack.Count == 1)
						{
							AchivementType next = achivStack.Peek();
							StartCoroutine(ShowScreen(next.achivementName, next.reachValue.ToString(), next.texture));
						}
						Show(allAchivements[17].reachValue + " bonus "  + allAchivements[17].gameObject.name);
					}
				}
			}
		}
		private int m_building;
		public int building
		{
			get
			{
				return 0;
			}
			set
			{
				ShowInGame(m_building, value, "m_building", allAchivements[18]);
			}
		}
		private int m_save;
		public int save
		{
			get
			{
				return 0;
			}
			set
			{
				ShowInGame(m_save, value, "m_save", allAchivements[19]);
			}
		}
		
		public GameObject achiveWindow;
		/// <summary>
		/// killedUnitAchivement lists the kill tiers CheckAchivements checks. allAchivements must
		/// hold at least 20 entries, because the setters index up to slot 19.
		/// </summary>
		public List<AchivementType> killedUnitAchivement = new List<AchivementType>();
		public List<AchivementType> allUnitsUpgrade = new List<AchivementType>();
		/// <summary>
		/// Pending unlock windows. Example: A is pushed (count 1, A shown), then B (count 2,
		/// nothing shown). When A closes, OnClose pops B and shows it, leaving A and count 1. When
		/// B closes, the stack is cleared.
		/// </summary>
		public Stack<AchivementType> achivStack = new Stack<AchivementType>();
		public List<AchivementType> allAchivements = new List<AchivementType>();
		/// <summary>
		/// opened gains one entry per achievement on each CheckAchivements call, in slot order.
		/// currentAchiveValue is written by index and must already hold 20 entries.
		/// </summary>
		public List<bool> opened = new List<bool>();
		public List<int> currentAchiveValue = new List<int>();
		
		void Awake()
		{
			Instance = this;
		}
		
		void Start()
		{
			// Keeps the tracker across scene loads; the Inspector lists must be filled before
			// CheckAchivements runs here.
			DontDestroyOnLoad(this);
			CheckAchivements();
		}
		
		/// <summary>
		/// The total is read from PlayerPrefs under achiveKey, increased by newValue and saved
		/// before the test, so progress survives restarts. Example: stored 9, add 1, reachValue 10
		/// gives 10 and unlocks; the next add gives 11 and does nothing.
		/// </summary>
		private void ShowInGame(int achiveCurrentValue, int newValue, string achiveKey, AchivementType achivement)
		{
			achiveCurrentValue = PlayerPrefs.GetInt(achiveKey);
			achiveCurrentValue += newValue;
			PlayerPrefs.SetInt(achiveKey, achiveCurrentValue);
			if(achiveCurrentValue == achivement.reachValue)
			{
				achivement.SetBonusValue(achivement.achiveValue);
				achivStack.Push(achivement);
				if(achivStack.Count == 1)
				{
					AchivementType next = achivStack.Peek();
					StartCoroutine(ShowScreen(next.achivementName, next.reachValue.ToString(), next.texture));
				}
				Show(achivement.reachValue + " missions " + achivement.gameObject.name);
			}
		}
		
		/// <summary>
		/// Counts like ShowInGame, but the window opens after 0.5 s without going through
		/// achivStack. OnClose then finds the stack empty for it.
		/// </summary>
		private void ShowInChooseUnits(int achiveCurrentValue, int newValue, string achiveKey, AchivementType achivement)
		{
			achiveCurrentValue = PlayerPrefs.GetInt(achiveKey);
			achiveCurrentValue += newValue;
			PlayerPrefs.SetInt(achiveKey, achiveCurrentValue);
			if(achiveCurrentValue == achivement.reachValue)
			{
				achivement.SetBonusValue(achivement.achiveValue);
				StartCoroutine(ShowScreenInChooseUnits(achivement.achivementName, achivement.reachValue.ToString(), achivement.texture));
				Show(achivement.reachValue + " units "  + achivement.gameObject.name);
			}
		}
		
		/// <summary>
		/// The zero-second wait yields once, so the window is built on a later frame, not inside
		/// the setter. Needs InputManager.Instance; its camera, when set, becomes the parent so the
		/// window follows the view.
		/// </summary>
		public IEnumerator ShowScreen(string name, string reachValue, Texture2D texture)
		{
			yield return new WaitForSeconds(0);
			GameObject instance = Instantiate(achiveWindow, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
			if(InputManager.Instance.camera_ != null)
			{
				instance.transform.parent = InputManager.Instance.camera_.transform;
			}
			instance.transform.localPosition = instance.GetComponent<AchiveAnimation>().ApearPosition();
			instance.transform.localRotation = Quaternion.Euler(0, 0, 0);
			AchivementManager ab = instance.GetComponent<AchivementManager>();
			// The achievement name is the localization key for the title, and the name plus "D" is
			// the key for the description.
			ab.name_.text = LocalizationManager.GetText(name);
			ab.achivementValue.text = LocalizationManager.GetText(name + "D");
			ab.icon.mainTexture = texture;
		}
		
		public IEnumerator ShowScreenInChooseUnits(string name, string reachValue, Texture2D texture)
		{
			yield return new WaitForSeconds(0.5f);
			GameObject instance = Instantiate(achiveWindow, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
			// The x and z here equal those AchiveAnimation uses in this scene, so the window moves
			// only vertically as it enters.
			instance.transform.parent = ChooseUnits.Instance.cam.transform;
			instance.GetComponentInChildren<melritec.unity.NGUI.UI.UIPanel>().transform.localScale = new Vector3(300, 300, 300);
			instance.transform.localPosition = new Vector3(550, 1510, 350);
			instance.transform.localRotation = Quaternion.Euler(0, 0, 0);
			AchivementManager ab = instance.GetComponent<AchivementManager>();
			ab.name_.text = LocalizationManager.GetText(name);
			ab.achivementValue.text = LocalizationManager.GetText(name + "D");
			ab.icon.mainTexture = texture;
		}

		/// <summary>
		/// Rebuilds open flags and current values from PlayerPrefs; an achievement counts as open
		/// once its saved total is at or above reachValue. The loop fills slots from 0, one per
		/// kill tier, and the blocks below fill slots 3 to 19.
		/// </summary>
		public void CheckAchivements()
		{
			m_killedUnitsCount = PlayerPrefs.GetInt("killedUnits");
			for(int i = 0 ; i < killedUnitAchivement.Count; i ++)
			{
				if(m_killedUnitsCount >= killedUnitAchivement[i].reachValue)
				{
					killedUnitAchivement[i].openAchiv = true;
				}
				else
				{
					killedUnitAchivement[i].openAchiv = false;
				}
				opened.Add(killedUnitAchivement[i].openAchiv);
				currentAchiveValue[i] = m_killedUnitsCount;
			}
			
			// Each block reads one key, sets openAchiv, appends the flag to opened and stores the
			// total in the matching slot of currentAchiveValue.
			m_killedUnitsWithFighter = PlayerPrefs.GetInt("m_killedUnitsWithFighter");
			if(m_killedUnitsWithFighter >= allAchivements[3].reachValue)
			{
				allAchivements[3].openAchiv = true;
			}
			else
			{
				allAchivements[3].openAchiv = false;
			}
			opened.Add(allAchivements[3].openAchiv);
			currentAchiveValue[3] = m_killedUnitsWithFighter;
			
			m_killedUnitsWithBackShoot = PlayerPrefs.GetInt("m_killedUnitsWithBackShoot");
			if(m_killedUnitsWithBackShoot >= allAchivements[4].reachValue)
			{
				allAchivements[4].openAchiv = true;
			}
			else
			{
				allAchivements[4].openAchiv = false;
			}
			opened.Add(allAchivements[4].openAchiv);
			currentAchiveValue[4] = m_killedUnitsWithBackShoot;
			
			m_killedUnitsWithArt = PlayerPrefs.GetInt("m_killedUnitsWithArt");
			if(m_killedUnitsWithArt >= allAchivements[5].reachValue)
			{
				allAchivements[5].openAchiv = true;
			}
			else
			{
				allAchivements[5].openAchiv = false;
			}
			opened.Add(allAchivements[5].openAchiv);
			currentAchiveValue[5] = m_killedUnitsWithArt;
			
			m_killedUnitsWithCaptain = PlayerPrefs.GetInt("m_killedUnitsWithCaptain");
			if(m_killedUnitsWithCaptain >= allAchivements[6].reachValue)
			{
				allAchivements[6].openAchiv = true;
			}
			else
			{
				allAchivements[6].openAchiv = false;
			}
			opened.Add(allAchivements[6].openAchiv);
			currentAchiveValue[6] = m_killedUnitsWithCaptain;
			
			m_firstUpgradeCount = PlayerPrefs.GetInt("m_firstUpgradeCount");
			if(m_firstUpgradeCount >= allAchivements[7].reachValue)
			{
				allAchivements[7].openAchiv = true;
			}
			else
			{
				allAchivements[7].openAchiv = false;
			}
			opened.Add(allAchivements[7].openAchiv);
			currentAchiveValue[7] = m_firstUpgradeCount;
			
			m_allUnitsUpgradeCount = PlayerPrefs.GetInt("m_allUnitsUpgradeCount");
			if(m_allUnitsUpgradeCount >= allAchivements[8].reachValue)
			{
				allAchivements[8].openAchiv = true;
			}
			else
			{
				allAchivements[8].openAchiv = false;
			}
			opened.Add(allAchivements[8].openAchiv);
			currentAchiveValue[8] = m_allUnitsUpgradeCount;
			
			m_missionsComplete = PlayerPrefs.GetInt("m_missionsComplete");
			if(m_missionsComplete >= allAchivements[9].reachValue)
			{
				allAchivements[9].openAchiv = true;
			}
			else
			{
				allAchivements[9].openAchiv = false;
			}
			opened.Add(allAchivements[9].openAchiv);
			currentAchiveValue[9] = m_missionsComplete;
			
			m_missionsCompleteWithoutLost = PlayerPrefs.GetInt("m_missionsCompleteWithoutLost");
			if(m_missionsCompleteWithoutLost >= allAchivements[10].reachValue)
			{
				allAchivements[10].openAchiv = true;
			}
			else
			{
				allAchivements[10].openAchiv = false;
			}
			opened.Add(allAchivements[10].openAchiv);
			currentAchiveValue[10] = m_missionsCompleteWithoutLost;
			
			m_collector = PlayerPrefs.GetInt("m_collector");
			if(m_collector >= allAchivements[11].reachValue)
			{
				allAchivements[11].openAchiv = true;
			}
			else
			{
				allAchivements[11].openAchiv = false;
			}
			opened.Add(allAchivements[11].openAchiv);
			currentAchiveValue[11] = m_collector;
			
			m_buy = PlayerPrefs.GetInt("m_buy");
			if(m_buy >= allAchivements[12].reachValue)
			{
				allAchivements[12].openAchiv = true;
			}
			else
			{
				allAchivements[12].openAchiv = false;
			}
			opened.Add(allAchivements[12].openAchiv);
			currentAchiveValue[12] = m_buy;
			
			m_teleportation = PlayerPrefs.GetInt("m_teleportation");
			if(m_teleportation >= allAchivements[13].reachValue)
			{
				allAchivements[13].openAchiv = true;
			}
			else
			{
				allAchivements[13].openAchiv = false;
			}
			opened.Add(allAchivements[13].openAchiv);
			currentAchiveValue[13] = m_teleportation;
			
			m_bomb = PlayerPrefs.GetInt("m_bomb");
			if(m_bomb >= allAchivements[14].reachValue)
			{
				allAchivements[14].openAchiv = true;
			}
			else
			{
				allAchivements[14].openAchiv = false;
			}
			opened.Add(allAchivements[14].openAchiv);
			currentAchiveValue[14] = m_bomb;
			
			m_hostage = PlayerPrefs.GetInt("m_hostage");
			if(m_hostage >= allAchivements[15].reachValue)
			{
				allAchivements[15].openAchiv = true;
			}
			else
			{
				allAchivements[15].openAchiv = false;
			}
			opened.Add(allAchivements[15].openAchiv);
			currentAchiveValue[15] = m_hostage;
			
			m_caravan = PlayerPrefs.GetInt("m_caravan");
			if(m_caravan >= allAchivements[16].reachValue)
			{
				allAchivements[16].openAchiv = true;
			}
			else
			{
				allAchivements[16].openAchiv = false;
			}
			opened.Add(allAchivements[16].openAchiv);
			currentAchiveValue[16] = m_caravan;
			
			// For money the open state comes from the saved total here, not from the m_gOpen flag
			// the setter uses.
			m_g = PlayerPrefs.GetInt("m_g");
			if(m_g >= allAchivements[17].reachValue)
			{
				allAchivements[17].openAchiv = true;
			}
			else
			{
				allAchivements[17].openAchiv = false;
			}
			opened.Add(allAchivements[17].openAchiv);
			currentAchiveValue[17] = m_g;
			
			m_building = PlayerPrefs.GetInt("m_building");
			if(m_building >= allAchivements[18].reachValue)
			{
				allAchivements[18].openAchiv = true;
			}
			else
			{
				allAchivements[18].openAchiv = false;
			}
			opened.Add(allAchivements[18].openAchiv);
			currentAchiveValue[18] = m_building;
			
			m_save = PlayerPrefs.GetInt("m_save");
			if(m_save >= allAchivements[19].reachValue)
			{
				allAchivements[19].openAchiv = true;
			}
			else
			{
				allAchivements[19].openAchiv = false;
			}
			opened.Add(allAchivements[19].openAchiv);
			currentAchiveValue[19] = m_save;
		}
		
		/// <summary>
		/// Writes the unlock to the Unity log only.
		/// </summary>
		private void Show(string param)
		{
			Debug.Log("Reach achivement " + param);
		}
		
		/// <summary>
		/// Only a param of 1 does anything: it zeroes the listed counters and deletes their keys
		/// along with achivementBonus.
		/// </summary>
		private void Del(int param)
		{
			if(param == 1)
			{
				m_killedUnitsCount = 0;
				PlayerPrefs.DeleteKey("killedUnits");
				
				m_killedUnitsWithFighter = 0;
				PlayerPrefs.DeleteKey("m_killedUnitsWithFighter");
				m_killedUnitsWithArt = 0;
				PlayerPrefs.DeleteKey("m_killedUnitsWithArt");
				m_killedUnitsWithCaptain = 0;
				PlayerPrefs.DeleteKey("m_killedUnitsWithCaptain");
				m_killedUnitsWithBackShoot = 0;
				PlayerPrefs.DeleteKey("m_killedUnitsWithBackShoot");
				
				m_firstUpgradeCount = 0;
				PlayerPrefs.DeleteKey("m_firstUpgradeCount");
				
				m_allUnitsUpgradeCount = 0;
				PlayerPrefs.DeleteKey("m_allUnitsUpgradeCount");
				
				m_missionsComplete = 0;
				PlayerPrefs.DeleteKey("m_missionsComplete");
				
				m_missionsCompleteWithoutLost = 0;
				PlayerPrefs.DeleteKey("m_missionsCompleteWithoutLost");
				
				m_collector = 0;
				PlayerPrefs.DeleteKey("m_buy");
				m_buy = 0;
				PlayerPrefs.DeleteKey("m_collector");
				
				PlayerPrefs.DeleteKey("achivementBonus");
			}
		}
	}
}
