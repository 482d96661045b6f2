/*
 * Plays the pop-up sequence for one achievement window. The window slides and grows in, then a
 * black copy of the icon fades and enlarges. A side panel slides out and back, and the window
 * drops, fades and shrinks before destroying itself. Start picks coordinates and scale either for
 * the unit-selection scene or for the screen size, copies the icon texture from the sibling
 * AchivementManager, and launches the timed coroutine. When the sequence ends it hands control to
 * AchivementManager.OnClose, which may open the next queued window.
 */
using melritec.unity.NGUI.Use;
using melritec.unity.iTweens;
using melritec.unity.cosmo.chooseUnitsScene;
using UnityEngine;
using System.Collections;

namespace melritec.unity.cosmo.achivements
{
	public class AchiveAnimation : MonoBehaviour
	{
		public GameObject leftSide;
		public UITexture blackIcon;
		public Shader GrayScale;
		public Shader Transparent;
		
		/// <summary>
		/// Default local positions and scales, used outside the unit-selection scene; Start
		/// replaces most of them there. bodyAppearPosition is never replaced, and
		/// ShowScreenInChooseUnits in Achivement places that window itself.
		/// </summary>
		private Vector3 bodyAppearPosition = new Vector3(1, 4.7f, 20);
		private Vector3 bodyDestroyPosition = new Vector3(1, -2, 20);
		private Vector3 bodyStart = new Vector3(1.5f, 0f, 20);
		private Vector3 bodyEnd = new Vector3(-1.8f, 0f, 20);
		private Vector3 iconStart = new Vector3(-4.2f, 0.2214245f, 0.4f);
		private Vector3 iconEnd = new Vector3(1.43f, 0.2214245f, 0.4f);
		private Vector3 start = new Vector3(0.8f, 0.8f, 0.8f);
		private Vector3 scale = new Vector3(1.3f, 1.3f, 1.3f);
		private Vector3 gray = new Vector3(1.85f, 2.1f, 1.8f);
		
		private UITexture icon;
		private Color colorBlack;
		
		void Start ()
		{
			// In the unit-selection scene the window sits under that scene's camera at a far
			// larger scale, so positions and scales run to hundreds of units.
			if(ChooseUnits.Instance != null)
			{
				bodyDestroyPosition = new Vector3(550, -590, 350);
				bodyStart = new Vector3(550, 0f, 350);
				bodyEnd = new Vector3(-500, 0f, 350);
				start = new Vector3(400f, 400f, 400f);
				scale = new Vector3(400f, 400f, 400f);
			}
			else
			{
				// Scale defaults to 1.3, drops to 1.2 below 800 px wide, and is 1.1 for a 4:3
				// aspect or widths above 1280, the later test overriding the earlier. Example:
				// 1024x768 gives 1.333, which equals 4/3, so 1.1.
				if (Screen.width < 800)
				{
					scale = new Vector3(1.2f, 1.2f, 1.2f);
				}
				if(Mathf.Approximately((float)Screen.width/(float)Screen.height, 4.0f/3.0f) || Screen.width > 1280)
				{
					scale = new Vector3(1.1f, 1.1f, 1.1f);
				}
			}
			icon = GetComponent<AchivementManager>().icon;
			// Copies the material so this window's black icon does not share it with other
			// instances.
			blackIcon.material = new Material(blackIcon.material);
			blackIcon.mainTexture = icon.mainTexture;
			gameObject.transform.localScale = start;
			StartCoroutine(waitAnimationTime());
		}
		
		/// <summary>
		/// Waits total 4.6 s: grow in (0.5 s tween, wait 0.7), fade the black icon (0.3, wait 0.6),
		/// slide the panel out (0.5) and hold (wait 2), slide back (0.5, wait 0.6), then leave
		/// (0.5, wait 0.7).
		/// </summary>
		private IEnumerator waitAnimationTime()
		{
			iTween.MoveTo(gameObject, iTween.Hash("position", bodyStart, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));
			iTween.ScaleTo(gameObject, iTween.Hash("scale", scale, "time", 0.5f,"easetype", iTween.EaseType.easeInOutQuad));
			yield return new WaitForSeconds(0.7f);
			
			iTween.ValueTo(gameObject, iTween.Hash("from",1, "to",0, "time",0.3f,
			 "onUpdate", "ChangeValueBlack"));
			iTween.ScaleTo(blackIcon.gameObject, iTween.Hash("scale", gray, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad));
			yield return new WaitForSeconds(0.6f);
			// Removes only the UITexture component, not its GameObject; the fade has already taken
			// it to alpha 0.
			Destroy(blackIcon);
			Show(gameObject, bodyEnd, leftSide, iconEnd, 0.5f);
			yield return new WaitForSeconds(2);
			Show(gameObject, bodyStart, leftSide, iconStart, 0.5f);
			yield return new WaitForSeconds(0.6f);
			leftSide.SetActive(false);
			// Exit: drop to bodyDestroyPosition, fade the main icon through ChangeValueIcon and
			// shrink back to the start scale, all together.
			iTween.MoveTo(gameObject, iTween.Hash("position", bodyDestroyPosition, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));
			iTween.ValueTo(gameObject, iTween.Hash("from",1, "to",0, "time",0.5f,
			 "onUpdate", "ChangeValueIcon"));
			iTween.ScaleTo(gameObject, iTween.Hash("scale", start, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuad));
			yield return new WaitForSeconds(0.7f);
			if(InputManager.Instance != null)
			{
				InputManager.Instance.EnableMovingInput = true;
			}
			// Destroy takes effect at the end of the frame, so the GetComponent call below still
			// finds the manager.
			Destroy(gameObject);
			GetComponent<AchivementManager>().OnClose();
		}
		
		/// <summary>
		/// Moves the window and the side panel together in local space with the same duration and
		/// easing.
		/// </summary>
		private void Show(GameObject main, Vector3 posBody, GameObject body, Vector3 posIcon, float time)
		{
			iTween.MoveTo(main, iTween.Hash("position", posBody, "time", time, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));
			iTween.MoveTo(body, iTween.Hash("position", posIcon, "time", time, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));
		}
		
		/// <summary>
		/// iTween calls this by name on every update of the 1-to-0 value tween; changing its name
		/// or float parameter breaks the fade.
		/// </summary>
		public void ChangeValueBlack(float a)
		{
			blackIcon.alpha = a;
		}
		
		public void ChangeValueIcon(float a)
		{
			icon.alpha = a;
		}
		
		/// <summary>
		/// Start position used by Achivement.ShowScreen; the same value in every scene.
		/// </summary>
		public Vector3 ApearPosition()
		{
			return bodyAppearPosition;
		}
	}
}
