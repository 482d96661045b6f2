/*
 * Registers itself as Instance in Awake, then on Start gives InputManager the end-turn button, the
 * pause button and the GUI camera. InputManager.Instance must exist by then.
 */
using melritec.unity.NGUI.Use;
using UnityEngine;

namespace melritec.unity.cosmo
{
    public class UIMenuButtons : MonoBehaviour
    {
        public static UIMenuButtons Instance;

        public UIButtonClick EndTurnButton;
        public UIButtonClick PauseButton;
        public GameObject GUICamera;

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            InputManager.Instance.bEnd = EndTurnButton;
            InputManager.Instance.bPause = PauseButton;
            InputManager.Instance.camera_ = GUICamera;
        }
    }
}
