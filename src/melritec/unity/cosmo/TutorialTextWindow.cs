/*
 * Shows one localized tutorial message with an OK button; pressing it raises OnClose for the
 * tutorial controller's handlers and then destroys the window.
 */
using UnityEngine;
using melritec.unity.NGUI.UI;

namespace melritec.unity.cosmo
{
    using melritec.unity.NGUI.Internal;
    using melritec.unity.NGUI.Use;

    public class TutorialTextWindow : MonoBehaviour
    {
        public GameObject OkButton;
        public UILabel Text;
        public UILabel TitleText;
        public UISprite Title;
        public UITexture ButtonClose;

        private void Awake()
        {
            // Title sprite and close button texture are looked up through LocalizationManager when
            // the window is created.
            LocalizationManager.GetSprite(Title, "Tutorial_Title_");
            ButtonClose.mainTexture = LocalizationManager.GetTexture("Button - Close_I");
            OkButton.GetComponent<UIButtonClick>().OnMouseUpClick += () =>
                {
                    if (OnClose != null)
                    {
                        OnClose();
                    }
                    Destroy(gameObject);                                       
                };
        }        

        public event CloseHandler OnClose;
        public delegate void CloseHandler();
    }
}
