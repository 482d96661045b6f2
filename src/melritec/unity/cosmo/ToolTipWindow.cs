/*
 * Runs a tooltip panel that registers itself as the shared Instance when it wakes. The next and
 * previous buttons are styled only when the mission has more than one tooltip; otherwise they are
 * disabled and their labels dimmed. Closing the panel raises OnClose, destroys it and re-enables
 * movement input.
 */
using UnityEngine;
using melritec.unity.NGUI.Internal;
using melritec.unity.NGUI.Use;
using melritec.unity.NGUI.UI;
using melritec.unity.cosmo;

namespace melritec.unity.cosmo
{
public class ToolTipWindow : MonoBehaviour {
	
	public delegate void CloseHandler();
	public event CloseHandler OnClose;

	public static ToolTipWindow Instance;
	public UIButtonClick ButtonClose, ButtonNext, ButtonPrevious;
	public UILabel TitleText, Text;
	public Texture2D ActiveTexture;
	public UILabel TipCountText, NextText, PreviousText;
	public UITexture PictureBorder, Picture;
	
	void Awake() {
		Instance = this;
		// Paging needs a current mission with at least two tooltips and a set ActiveTexture;
		// otherwise both buttons are disabled and their labels faded to 15% alpha.
		if(Mission.Instance != null && ActiveTexture != null && Mission.Instance.ToolTips.Length > 1) {
			UITexture tex;
			tex = ButtonNext.GetComponent<UITexture>();
			// Each widget gets its own material copy before its texture changes, so the change
			// applies to this copy.
			tex.material = new Material(tex.material);
			tex.mainTexture = ActiveTexture;
			tex = ButtonPrevious.GetComponent<UITexture>();
			tex.material = new Material(tex.material);
			tex.mainTexture = ActiveTexture;
		}
		else {
			ButtonPrevious.enabled = false;
			ButtonNext.enabled = false;
			NextText.alpha = 0.15f;
			PreviousText.alpha = 0.15f;
		}
		NextText.text = LocalizationManager.GetText("ToolTipNext");
		PreviousText.text = LocalizationManager.GetText("ToolTipPrevious");

		UITexture tex1 = ButtonClose.GetComponent<UITexture>();
		tex1.material = new Material(tex1.material);
		tex1.mainTexture = LocalizationManager.GetTexture("Button - Close_I");
		
		Picture.material = new Material(Picture.material);
	}
	
	void Start() {
		ButtonClose.AddCallback(ClickOnClose);
	}
	
	/// <summary>
	/// Listeners run before Destroy, so a handler can still clear Instance or resume its own flow.
	/// </summary>
	public void ClickOnClose() {
		if(OnClose != null)
			OnClose();
		
		Destroy(gameObject);
		if(InputManager.Instance != null)
			InputManager.Instance.EnableMovingInput = true;
	}
	
}
}
