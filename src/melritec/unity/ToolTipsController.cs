/*
 * Runs the mission hint button. It hides itself when the current mission has no hints. The button
 * blinks until the player first opens a hint for that mission. Opening a hint shows a window with
 * wrapping next and previous navigation. Start reads the Mission and GameSettings singletons, so
 * both must exist by then. Showing a hint turns off camera-moving input and replaces any hint
 * window already open.
 */
using melritec.unity.NGUI.Use;
using melritec.unity.cosmo;
using UnityEngine;
using System;

namespace melritec.unity
{
    public class ToolTipsController : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; the latest Awake overwrites it.
        /// </summary>
        public static ToolTipsController Instance;

        public GameObject ToolTip;
        public NGUI.UI.UILabel ToolTipCount;
		public GameObject ToolTipWindowPrefab;		
	
		/// <summary>
		/// Static, so the value outlives controller instances. -1 means no hint has been shown yet.
		/// </summary>
		static int ShowedToolTipIndex = -1;
        private Blinking m_Blink;

        /// <summary>
        /// Material saved while blinking. A non-null value tells ClickOnTip that the blink still
        /// has to be removed.
        /// </summary>
        private Material m_OldMaterial = null;

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            if (Mission.Instance.ToolTips == null ||
                Mission.Instance.ToolTips.Length <= 0)
            {
                gameObject.SetActive(false);
                return;
            }

            if (!GameSettings.Instance.IsVisitToolTip(Mission.Instance.Id))
            {
                AssignBlinking();
            }

            ToolTipCount.text = Mission.Instance.ToolTips.Length.ToString();

            // The button always opens the first hint.
            ToolTip.GetComponent<UIButtonClick>().OnMouseUpClick += () => ClickOnTip(0);
        }

        private void AssignBlinking()
        {
            m_Blink = ToolTip.AddComponent<Blinking>();

            var tex = ToolTip.GetComponent<NGUI.Use.UITexture>();
            m_OldMaterial = tex.material;
            // The copy keeps the shader swap off the shared material that other textures may use.
            tex.material = new Material(tex.material);
            tex.material.shader = Shader.Find("Effect/TextureSelection");
            Color tempColor = tex.material.GetColor("_MainColor");
            tempColor.a = 0.5f;
            tex.material.SetColor("_MainColor", tempColor);

			Color gold = new Color(1.0f, 0.45f, 0.08f, 0.8f);
			m_Blink.Speed = 0.7f;
			// Blinks the outline between transparent gold and gold at alpha 0.8.
			m_Blink.SetNGUIColor(new Color(gold.r, gold.g, gold.b, 0), gold, "_OutColor");
			m_Blink.NGUISetWidth(1.12f);
        }

        private void ClickOnTip(int index)
        {
            // Clicking the hint that is already open does nothing. A different index replaces the
            // window.
            if (ToolTipWindow.Instance != null &&
				ShowedToolTipIndex == index)
            {
                return;
            }
						
			
			// First open: removes the blink, restores the material and records the visit, so later
			// Start calls skip the blink.
			if (m_OldMaterial != null)
			{
				GameObject.Destroy(m_Blink);
				ToolTip.GetComponent<NGUI.Use.UITexture>().material = m_OldMaterial;
				m_OldMaterial = null;
				GameSettings.Instance.SetVisitToolTip(Mission.Instance.Id);
			}
			
            ShowTipWindow(Mission.Instance.ToolTips[index], index);
        }

        private void ShowTipWindow(ToolTip tip, int index)
        {
			ShowedToolTipIndex = index;
			
            // The previous window is closed first, so only the window reached through Instance
            // stays open.
            if (ToolTipWindow.Instance != null)
            {
                ToolTipWindow.Instance.ClickOnClose();
            }

            InputManager.Instance.EnableMovingInput = false;
			Vector3 tmpPos = InputManager.Instance.camera_.transform.position;
			// Places the window 5 units along z from the camera.
			tmpPos.z += 5;
            GameObject window = Instantiate(ToolTipWindowPrefab, tmpPos, Quaternion.identity) as GameObject;
            window.transform.parent = transform.parent;

            ToolTipWindow wnd = window.GetComponent<ToolTipWindow>();
            wnd.TitleText.text = LocalizationManager.GetText(tip.TitleTextId).ToUpper();
            wnd.Text.text = LocalizationManager.GetText(tip.TextId);

            if (tip.Picture != null)
            {
                wnd.Picture.mainTexture = tip.Picture;
				// With a picture, the window moves left by a third of the border's x scale.
				wnd.transform.position -= new Vector3( wnd.PictureBorder.transform.localScale.x/3, 0, 0);
            }
            else
            {
                wnd.PictureBorder.gameObject.SetActive(false);
                wnd.Picture.gameObject.SetActive(false);
            }
			
			wnd.TipCountText.text = (index + 1).ToString() + "/" + Mission.Instance.ToolTips.Length;
			
			// Indices wrap around. With 3 hints, next from 2 is 0 and previous from 0 is 2.
			int nextIndex = (index+1)%Mission.Instance.ToolTips.Length;
			int prevIndex = (index-1) >= 0 ? (index-1) : Mission.Instance.ToolTips.Length-1;			
			// The lambdas capture the computed indices, and each new window gets its own handlers.
			wnd.ButtonNext.OnMouseUpClick += () => ShowTipWindow(Mission.Instance.ToolTips[nextIndex], nextIndex);			
			wnd.ButtonPrevious.OnMouseUpClick += () => ShowTipWindow(Mission.Instance.ToolTips[prevIndex], prevIndex);			
        }
    }
}
