/*
 * Touch-driven button on a GUITexture. Each frame, LateUpdate reads a single touch, hit-tests it
 * at most once, and moves the button between the normal, pushed and disabled states, changing
 * texture or tint to match. Pressing inside pushes the button and fires the callbacks with pushed;
 * lifting inside while pushed fires them again with normal. Dragging outside releases it without a
 * callback, and the cached hit result is cleared at the end of every LateUpdate.
 */
using UnityEngine;

namespace melritec.unity
{
    public class ButtonController : MonoBehaviour
    {
        public delegate void PushCallback(ButtonState btnState, object prm);

        /// <summary>
        /// Indexed by the integer value of ButtonState; for a missing entry, setButtonState tints
        /// the button when disabled or uses the normal texture when pushed.
        /// </summary>
        public Texture[] buttonStates;

        public PushCallback pushCallback;

        private ButtonState buttonState;
        private int hitTestResult = -1;
        private object param;

        private Color enableColor = Color.gray;
        private Color disableColor = new Color(0.25f, 0.25f, 0.25f, 1);

        void Awake()
        {
            buttonState = ButtonState.normal;
            // With no textures set, the texture already on the GUITexture becomes the only entry.
            if (buttonStates.Length == 0)
                buttonStates = new Texture[1] {guiTexture.texture};
            else guiTexture.texture = buttonStates[0];
            // Both tints keep the GUITexture's starting alpha, so switching tint never changes
            // transparency.
            enableColor.a = guiTexture.color.a;
            disableColor.a = enableColor.a;
        }
    
        public void AddPushCallback(PushCallback method)
        {
            AddPushCallback(method, null);
        }

        public void AddPushCallback(PushCallback method, object pParam)
        {
            // Callbacks are chained, but only one param is stored, so every callback gets the
            // value from the latest registration.
            pushCallback += method;
            param = pParam;
        }
		
        private Texture getStateTexture(ButtonState buttonState)
        {
            if (buttonStates.Length > (int) buttonState)
                return buttonStates[(int) buttonState];
            else return null;
        }

        private void setButtonState(ButtonState pButtonState)
        {
            switch (pButtonState)
            {
                case (ButtonState.normal):
                    buttonState = ButtonState.normal;
                    guiTexture.texture = buttonStates[(int) buttonState];
                    // The tint is reverted only if it is exactly the disabled tint, so other
                    // colours are kept.
                    if (guiTexture.color == disableColor)
                        guiTexture.color = enableColor;
                    break;
                case (ButtonState.disabled):
                    buttonState = ButtonState.disabled;
                    Texture tex = getStateTexture(buttonState);
                    if (tex == null)
                        guiTexture.color = disableColor;
                    else
                        guiTexture.texture = tex;
                    break;
                case (ButtonState.pushed):
                    buttonState = ButtonState.pushed;
                    Texture pushTex = getStateTexture(buttonState);
                    if (pushTex == null)
                        pushTex = getStateTexture(ButtonState.normal);
                    guiTexture.texture = pushTex;
                    break;
            }
        }

        public bool Enable
        {
            get
            {
                // A pushed button counts as not enabled.
                return buttonState == ButtonState.normal;
            }
            set
            {
                // Only switches into or out of disabled; setting true on a pushed button leaves it
                // pushed.
                if (value && buttonState == ButtonState.disabled)
                    setButtonState(ButtonState.normal);
                else if (!value && buttonState != ButtonState.disabled)
                    setButtonState(ButtonState.disabled);
            }
        }

        public bool CheckGUIprocess()
        {
            // -1 means not yet tested this frame; the first call caches 1 for a hit or 0 for a
            // miss. It reads the first touch, so at least one touch must exist.
            if (hitTestResult == -1)
            {
                Vector3 hitPoint = (Vector3) Input.touches[0].position;
                hitTestResult = guiTexture.HitTest(hitPoint) ? 1 : 0;
            }
            return hitTestResult == 1;
        }
		
        /// <summary>
        /// Mode 1 is a touch beginning, 0 a touch ending and 2 a drag, as LateUpdate maps them from
        /// the touch phase.
        /// </summary>
        private void updateInputClick(int pMode)
        {
            switch (pMode)
            {
                case (0):
                    if (CheckGUIprocess() && buttonState == ButtonState.pushed)
                    {
                        setButtonState(ButtonState.normal);
                        pushCallback(ButtonState.normal, param);
                        Debug.Log("AAAAAAA");
                    }
                    break;
                case (1):
                    if (CheckGUIprocess() && buttonState == ButtonState.normal)
                    {
                        setButtonState(ButtonState.pushed);
                        pushCallback(ButtonState.pushed, param);
                        Debug.Log("BBBBBBBB");
                    }
                    break;
                case (2):
                    // Dragging off a pushed button returns it to normal without firing a callback.
                    if (!CheckGUIprocess() && buttonState == ButtonState.pushed)
                        setButtonState(ButtonState.normal);
                    break;
            }
        }

        void LateUpdate()
        {
            if (buttonState == ButtonState.disabled)
                return;
            // Ignored while disabled or when zero or several fingers touch; only one touch drives
            // the button.
            if (Input.touchCount == 1)
            {
                if (Input.touches[0].phase == TouchPhase.Began)
                    updateInputClick(1);
                else if (Input.touches[0].phase == TouchPhase.Ended)
                    updateInputClick(0);
                else if (Input.touches[0].phase == TouchPhase.Moved)
                    updateInputClick(2);
            }
            hitTestResult = -1;
        }
    }
}
