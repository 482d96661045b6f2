/*
 * Fills the achievements screen from the Achivement singleton and returns to the start scene on
 * the back button or the Android Escape key. Awake registers the window. Start localizes the
 * header and back button, has Achivement recheck its state, and calls AllAchivementsShow once.
 * That method pairs each on-screen block with the achievement at the same index, styles it as open
 * or locked, and sizes its progress bar. It then writes the totals and lays the summary labels out
 * side by side.
 */
using UnityEngine;
using System.Collections.Generic;
using melritec.unity.NGUI.UI;
using melritec.unity.NGUI.Internal;
using melritec.unity.NGUI.Value;
using melritec.unity.NGUI.Use;

namespace melritec.unity.cosmo.achivements
{
		public class AchivementWindow:MonoBehaviour
		{
				public static AchivementWindow Instance;
				public GameObject parent;
				public GameObject AchivePrefab;
				public UIButtonClick Back;
				public Texture ProgressBarTexture;
				public Texture BodyReachTexture;
				public UISprite title;
				public Shader grayScaleShader;
				public Shader ColShader;
			
				/// <summary>
				/// Entry i shows the achievement at index i in allAchivements, opened and
				/// currentAchiveValue, so those lists must be at least this long.
				/// </summary>
				public List<AchiveBlock> AchivementsList = new List<AchiveBlock> ();
				public List<UILabel> generalBonus = new List<UILabel> ();
				public List<UILabel> openedAchive = new List<UILabel> ();
				int m_openedAchiveValue = 0;
				/// <summary>
				/// Horizontal gap placed between neighbouring summary labels.
				/// </summary>
				float m_dT = 0.02f;
				/// <summary>
				/// Counts back presses so that the start scene is loaded only once.
				/// </summary>
				int touchC;
				void Awake ()
				{
						Instance = this;
						Utils.createSingleton ("AchivePrefab", AchivePrefab);
						if (StartScene.Instance != null)
								Destroy (StartScene.Instance.parent);
				}
				// Use this for initialization
				void Start ()
				{
						UITexture btn = Back.GetComponent <UITexture> ();
						// The material is copied before its texture is swapped, so objects sharing
						// the original material keep their own texture.
						btn.material = new Material (btn.material);
						btn.mainTexture = LocalizationManager.GetTexture ("Button - Back");
						LocalizationManager.GetSprite (title,"Title - Achievements_");

						Back.AddCallback (OnBack);
						// opened is cleared before CheckAchivements, and AllAchivementsShow then
						// reads opened by index, so these calls must stay in this order.
						Achivement.Instance.opened.Clear ();
						Achivement.Instance.CheckAchivements ();
						AllAchivementsShow ();
				}
		
				// Update is called once per frame
				void Update ()
				{
						if (Application.platform == RuntimePlatform.Android)
								if (Input.GetKeyUp (KeyCode.Escape)) {
										OnBack ();
								}
				}

				void AllAchivementsShow ()
				{
						for (int i = 0; i < AchivementsList.Count; i++) {
								AchivementsList [i].mainIcon.material = new Material (AchivementsList [i].mainIcon.material);
								AchivementsList [i].mainIcon.mainTexture = Achivement.Instance.allAchivements [i].texture;
								AchivementsList [i].achiveName.text = LocalizationManager.GetText (Achivement.Instance.allAchivements [i].achivementName);
								AchivementsList [i].achiveName.material = new Material (AchivementsList [i].achiveName.material);
								AchivementsList [i].achiveName.material.shader = ColShader;
								AchivementsList [i].desc.text =LocalizationManager.GetText(Achivement.Instance.allAchivements [i].achivementName + "D");
								// desc, open and progressPercent each get a copy of achiveName's
								// already copied material, switched to ColShader.
								AchivementsList [i].desc.material = new Material (AchivementsList [i].achiveName.material);
								AchivementsList [i].desc.material.shader = ColShader;
								AchivementsList [i].open.text = LocalizationManager.GetText("Reward1")+"\n+" + Achivement.Instance.allAchivements [i].achiveValue.ToString () + "% "+LocalizationManager.GetText("Reward2");
								AchivementsList [i].open.material = new Material (AchivementsList [i].achiveName.material);
								AchivementsList [i].open.material.shader = ColShader;
								AchivementsList [i].progressPercent.color = new Color(0.19f,0.51f,0.85f,1f);
								// Locked entries hide the open icon and dim their text and icon.
								// Opened entries hide the percentage, switch the body and bar
								// textures, and add to the opened count.
								if (Achivement.Instance.opened [i] == false) {
										AchivementsList [i].openIcon.gameObject.SetActive (false);
										AchivementsList [i].open.color = new Color (0.5f, 0.5f, 0.5f, 1f);
										AchivementsList [i].mainIcon.alpha = 0.3f;
								}
								else {
										AchivementsList [i].progressPercent.gameObject.SetActive (false);
										AchivementsList [i].body.material = new Material (AchivementsList [i].body.material);
										AchivementsList [i].body.mainTexture = BodyReachTexture;
										AchivementsList [i].progressBar.material = new Material (AchivementsList [i].progressBar.material);
										AchivementsList [i].progressBar.mainTexture = ProgressBarTexture;
										AchivementsList [i].desc.color = new Color(0.21f,0.88f,0.67f,1f);
										m_openedAchiveValue++;
								}
								// value is the progress ratio. For example, 3 of 4 gives 0.75, so
								// the bar keeps 75% of its width and reads 75%, while 6 of 4 gives
								// a full bar that reads 150%. The bar is scaled from its current
								// width, so a second call would shrink it again.
								float value = (float)Achivement.Instance.currentAchiveValue [i] / (float)Achivement.Instance.allAchivements [i].reachValue;
								float xScale = 0f;
								if (value > 1)
										xScale = AchivementsList [i].progressBar.transform.localScale.x;
								else
										xScale = AchivementsList [i].progressBar.transform.localScale.x * value;
		
								AchivementsList [i].progressBar.transform.localScale = new Vector3 (xScale, AchivementsList [i].progressBar.transform.localScale.y, 1);
								AchivementsList [i].progressPercent.text = ((int)(value * 100f)).ToString () + "%";
								AchivementsList [i].progressPercent.material = new Material (AchivementsList [i].achiveName.material);
								AchivementsList [i].progressPercent.material.shader = ColShader;
						}
						//open achive counter
						openedAchive [0].text = LocalizationManager.GetText("AllAChivements");
						openedAchive [1].text = m_openedAchiveValue.ToString ();
						openedAchive [2].text = LocalizationManager.GetText("AllAChivements1");
						//general bonus achive counter
						generalBonus [0].text = LocalizationManager.GetText("AllReward");
						// Shows the saved bonus total that AchivementType.SetBonusValue
						// accumulates.
						generalBonus [1].text = PlayerPrefs.GetFloat ("achivementBonus").ToString () + "%";
						generalBonus [2].text = LocalizationManager.GetText("AllReward1");
						//dynamic open achive counter
						BoxCollider box = null;
						// Each label's collider is widened to its text width, and the next label
						// is placed just right of it plus m_dT, so the three parts sit on one
						// line.
						for (int i = 0; i < openedAchive.Count; i++) {
								box = openedAchive [i].gameObject.GetComponent <BoxCollider> ();
								box.size = new Vector3 (openedAchive [i].relativeSize.x, box.size.y, box.size.z);
								if (i < openedAchive.Count - 1) {
										openedAchive [i + 1].transform.position = new Vector3 (box.bounds.max.x + m_dT, openedAchive [i + 1].transform.position.y, openedAchive [i + 1].transform.position.z);
								}
						}
						//dynamic open general bonus
						for (int i = 0; i < generalBonus.Count-1; i++) {
								// With Count-1 as its bound, this loop leaves the last label's
								// collider at its old size, and the inner check is always true.
								box = generalBonus [i].gameObject.GetComponent <BoxCollider> ();
								box.size = new Vector3 (generalBonus [i].relativeSize.x, box.size.y, box.size.z);
								if (i < generalBonus.Count - 1) {
										generalBonus [i + 1].transform.position = new Vector3 (box.bounds.max.x + m_dT, generalBonus [i + 1].transform.position.y, generalBonus [i + 1].transform.position.z);
								}
						}
				}
				private void OnBack ()
				{
						if (touchC == 0) {
								touchC++;
								Application.LoadLevel ("StartScene");
						}
				}
		}
}
