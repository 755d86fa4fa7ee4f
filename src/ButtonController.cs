/*
 * A GUITexture button driven by a single touch. A touch that begins over a normal button pushes it
 * and fires the callback with pushed. A touch that ends over it while it is pushed returns it to
 * normal and fires the callback again with normal. Moving off the button, or all touches ending
 * elsewhere, resets it without a callback. Textures are picked by ButtonState index, a missing
 * disabled texture is replaced by a darker tint, and the hit test runs at most once per frame.
 */
using UnityEngine;

namespace melritec.unity
{
    public class ButtonController : MonoBehaviour
    {
        /// <summary>
        /// Static, so all buttons share these; each Awake writes its own GUITexture alpha into
        /// both, so the last button to wake sets the alpha for all of them.
        /// </summary>
        private static Color enableColor = Color.gray;
        private static Color disableColor = new Color(0.25f, 0.25f, 0.25f, 1);
        public delegate void PushCallback(ButtonState btnState, object prm);

        /// <summary>
        /// Indexed by (int)ButtonState; entries may be missing for states after normal.
        /// </summary>
        public Texture[] buttonStates;
        public PushCallback pushCallback;

        private ButtonState buttonState;
        private object param;
        /// <summary>
        /// -1 means not yet tested this frame, 0 means a miss and 1 means a hit.
        /// </summary>
        private int hitTestResult = -1;

        void Awake()
        {
            buttonState = ButtonState.normal;
            // With no textures configured, the current texture becomes the normal-state entry.
            if (buttonStates.Length == 0)
                buttonStates = new Texture[] { this.guiTexture.texture };
            else
            {
                this.guiTexture.texture = buttonStates[(int)buttonState];
            }
            enableColor.a = guiTexture.color.a;
            disableColor.a = enableColor.a;
        }

        public void AddPushCallback(PushCallback method)
        {
            AddPushCallback(method, null);      
        }
        
        /// <summary>
        /// Each call adds the handler but replaces param, so every handler receives the most recent
        /// value.
        /// </summary>
        public void AddPushCallback(PushCallback method, object pParam)
        {
            pushCallback += method;
            param = pParam;
        }

        private Texture getStateTexture(ButtonState buttonState)
        {
            if (buttonStates.Length > (int)buttonState)
                return buttonStates[(int)buttonState];
            return null;
        }

        private void setButtonState(ButtonState pButtonState)
        {
            switch (pButtonState)
            {
                case ButtonState.normal:
                    buttonState = ButtonState.normal; //normal - override: disabled, pushed
                    this.guiTexture.texture = buttonStates[(int)buttonState];
                        // The enable tint is restored only if the disable tint had been applied,
                        // which leaves any other custom colour alone.
                        if (guiTexture.color == disableColor)
                    {
                        guiTexture.color = enableColor;
                    }
                    break;
                case ButtonState.disabled:
                    buttonState = ButtonState.disabled;
                    Texture tex = getStateTexture(buttonState);
                    // Without a disabled texture, the normal texture is kept and darkened instead.
                    if (tex == null)
                    {
                        guiTexture.color = disableColor;
                    }
                    else
                        guiTexture.texture = tex;
                    break;
                case ButtonState.pushed:
                    buttonState = ButtonState.pushed;
                    Texture pushedTex = getStateTexture(buttonState);
                    // A missing pushed texture falls back to the normal one.
                    if (pushedTex == null)
                    {
                        pushedTex = getStateTexture(ButtonState.normal);
                    }
                    this.guiTexture.texture = pushedTex;
                    break;
            }
        }

        public bool Enable
        {
            get 
            {
                return buttonState == ButtonState.normal; 
            }
            // Switches only between normal and disabled; a pushed button ignores the setter and
            // reads as not enabled.
            set
            {
                if (value && buttonState == ButtonState.disabled)
                    setButtonState(ButtonState.normal);
                else
                if (!value && buttonState == ButtonState.normal)
                    setButtonState(ButtonState.disabled);
            }
        }

        public bool CheckGUIprocess()
        {
            if (hitTestResult == -1)
            {
                // Tests the first touch's position; the result is cached until LateUpdate resets
                // it.
                Vector3 screenPos = Input.touches[0].position;
                hitTestResult = guiTexture.HitTest(screenPos) ? 1 : 0;
            }
            return hitTestResult == 1;
        }

        private void updateInputClick(int pMode )
        {
            // Mode 0 is release, 1 is press and 2 is drag.
            switch (pMode)
            {
                case 0:
                    if (CheckGUIprocess())
                    {
                        if (buttonState == ButtonState.pushed)
                        {
                            setButtonState(ButtonState.normal);
                            pushCallback(ButtonState.normal, param);
                            Debug.Log("AAAAAAA");
                        }
                    }
                    break;
                case 1:
                    if (CheckGUIprocess())
                        if (buttonState == ButtonState.normal)
                            {
                                setButtonState(ButtonState.pushed);
                                pushCallback(ButtonState.pushed, param);
                                Debug.Log("BBBBBBBB");
                            }
                    break;
                case 2:
                    // Dragging off a pushed button cancels it without a callback, so a later
                    // release over the button reports nothing.
                    if (!CheckGUIprocess())
                    {
                        if (buttonState == ButtonState.pushed)
                        {
                            setButtonState(ButtonState.normal);
                        }
                    }
                    break;
            }
        }

        void LateUpdate()
        {
            // A disabled button ignores touches entirely.
            if (buttonState == ButtonState.disabled)
                return;

            // Two or more simultaneous touches take neither branch, and a stationary touch changes
            // nothing.
            if (Input.touchCount == 1)
            {
                if (Input.touches[0].phase == TouchPhase.Began)
                {
                    updateInputClick(1);
                }
                else
                if (Input.touches[0].phase == TouchPhase.Ended)
                {
                    updateInputClick(0);
                }
                else
                if (Input.touches[0].phase == TouchPhase.Moved)
                {
                    updateInputClick(2);
                }                
            }
            else if (Input.touchCount == 0 && buttonState == ButtonState.pushed)
            {
                // Every finger is up and no release reached the button (a canceled touch, or the
                // pressing finger lifted beside another one): it is let go without a callback.
                setButtonState(ButtonState.normal);
            }
            hitTestResult = -1;
        }
    }
}
