/*
 * Sets up one achievement window and closes it. Start pauses AI and movement input while the
 * window shows, gives each label its own material with textShader, and fills the localized header.
 * OnClose runs when AchiveAnimation finishes and either shows the next window from Achivement's
 * stack or handles the last one. For the last one it clears the stack, calls ShowResultScreen when
 * the mission flags achiveScreen, zeroes SpawnedUnitTime and raises OnEndAnimationShow. In every
 * case it then restores input and AI and destroys the window.
 */
using melritec.unity.NGUI.Use;
using melritec.unity.NGUI.UI;
using UnityEngine;

namespace melritec.unity.cosmo.achivements
{
	public class AchivementManager : MonoBehaviour
	{
		public delegate void EndAnimation();
		public static AchivementManager Instance;
		public event EndAnimation OnEndAnimationShow;
		
		public UITexture icon;
		public UILabel name_;
		public UILabel achivementValue;
		public UILabel Reach;
		public Shader textShader;
		
		void Start()
		{
			Instance = this;
			if(Mission.Instance != null)
			{
				Mission.Instance.TurnOffAI();
			}
			if(InputManager.Instance != null)
			{
				InputManager.Instance.EnableMovingInput = false;
				// Adds 4.5 to SpawnedUnitTime; OnClose sets it back to 0 after the last queued
				// window.
				SceneManager.Instance.SpawnedUnitTime += 4.5f;
			}
			name_.material = new Material(name_.material);
			name_.material.shader = textShader;
			achivementValue.material = new Material(achivementValue.material);
			achivementValue.material.shader = textShader;
			Reach.text =  LocalizationManager.GetText("AchiveReached");
			Reach.material = new Material(Reach.material);
			Reach.material.shader = textShader;
		}
		
		public void OnClose()
		{
			// With a count of 0, as after a unit-selection window, neither branch runs; only the
			// input, AI and destroy steps follow.
			if(Achivement.Instance.achivStack.Count > 1)
			{
				Debug.Log(Achivement.Instance.achivStack.Count);
				AchivementType next = Achivement.Instance.achivStack.Pop();
				Achivement.Instance.StartCoroutine(Achivement.Instance.ShowScreen(next.achivementName, next.reachValue.ToString(), next.texture));
			}
			else if(Achivement.Instance.achivStack.Count == 1)
			{
				Achivement.Instance.achivStack.Clear();
				if(Mission.Instance != null && Mission.Instance.achiveScreen )
				{
					Mission.Instance.ShowResultScreen();
				}
				if(SceneManager.Instance != null) SceneManager.Instance.SpawnedUnitTime = 0;
				if(OnEndAnimationShow != null)
				{
					OnEndAnimationShow();
				}
			}
			if(InputManager.Instance != null)
			{
				InputManager.Instance.EnableMovingInput = true;
			}
			if(Mission.Instance != null)
			{
				Mission.Instance.TurnOnAI();
			}
			DestroyObject(gameObject);
		}
	}
}
