/*
 * Runs a scripted sequence of tutorial steps over the GUI, one at a time, using m_EventIndex as
 * the shared cursor into TutorialEvents. Start registers an end handler and calls CheckNextEvent,
 * which skips visited or other-mission steps and starts DelayShowing for the next one.
 * DelayShowing waits, opens a TutorialTextWindow and, depending on the step, either advances on
 * close or highlights a target element and waits for its click. Next records the visit, restores
 * colliders and advances the cursor, now or after the turn ends, looping back into CheckNextEvent
 * until the array is exhausted and OnEndEvents fires.
 */
using UnityEngine;
using System.Collections;
using melritec.unity.NGUI.UI;

namespace melritec.unity.cosmo
{
using melritec.unity.NGUI.Internal;
using melritec.unity.NGUI.Use;

    public class TutorialGUI : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake only when the component survives; a second instance logs an error and
        /// overwrites it.
        /// </summary>
        public static TutorialGUI Instance;

        /// <summary>
        /// Cleared, together with Tutorial.inProgress, by the end handler in Start when there is no
        /// InputManager.
        /// </summary>
        public static bool inProgress = true;

        public GUITutorialEvent[] TutorialEvents;
        public GameObject TextWindowPrefab;
        public GameObject SelectionElementAnimation;
        public GameObject HideOtherObjectScreenPrefab;
        public GameObject GUICamera;

        /// <summary>
        /// Vector3.zero means keep the prefab's scale; any other value also sets the text window's
        /// z offset from Scale.x.
        /// </summary>
        public Vector3 Scale = Vector3.zero;

        /// <summary>
        /// Colliders left untouched by ChangeAllCollidersState; null means none are excluded, and
        /// Next can set it to null.
        /// </summary>
        public BoxCollider[] ExcludeToDisable;

        public bool BlockInput
        {
            // Reads the step at m_EventIndex, so it only has meaning while the index is still
            // inside TutorialEvents.
            get
            {
                return TutorialEvents[m_EventIndex].blockOtherElement;
            }
            private set { }
        }

        private void Awake()
        {
            if (Instance != null)
            {
                Debug.LogError("TutorialGUI Instance more then one!");
            }            

            // Without an InputManager, a nonzero saved tutorial state removes this component
            // before Instance is set, so no step runs.
            if(InputManager.Instance == null && PlayerPrefs.GetInt("GUITutorialState") != 0)
            {
                Destroy(this);
                return;
            }    
            
            Instance = this;

            if (InputManager.Instance == null)
            {
                // Loaded only in the InputManager-less case, the same case in which Next saves
                // visits and Start's end handler saves the state.
                GameSettings.Instance.LoadGUITutorialState();
            }
        }

        private void Start()
        {
            EndEventsHandler del = null;     

            if (TutorialEvents != null && TutorialEvents.Length > 0)
            {
                if (del == null)
                {
                    // Runs once every step has been consumed: removes the component and, without
                    // an InputManager, clears the progress flags, saves and re-enables every
                    // non-excluded BoxCollider.
                    del = new EndEventsHandler(() =>
                    {                        

                        Destroy(this);
                        if(InputManager.Instance == null)
                        {
                            inProgress = Tutorial.inProgress = false;                            

                            GameSettings.Instance.SaveGUITutorialState();
                            ChangeAllCollidersState(true);
                        }
                    });
                }

                OnEndEvents += del;
                // Nothing runs when TutorialEvents is null or empty, so OnEndEvents never fires in
                // that case.
                CheckNextEvent();
            }
        }        

        private void CheckNextEvent()
        {
            // Past the last step the sequence is complete and subscribers to OnEndEvents are
            // notified.
            if (m_EventIndex >= TutorialEvents.Length)
            {
                if (OnEndEvents != null)
                {
                    OnEndEvents();
                }
                return;
            }

            if (TutorialEvents[m_EventIndex].startAtMission != 0)
            {
                // Steps tied to a mission are compared with CurMissionIndex + 1; for example, with
                // CurMissionIndex 2 only steps with startAtMission 3 are shown.
                if (TutorialEvents[m_EventIndex].startAtMission != MissionsInfo.CurMissionIndex + 1)
                {
                    // Scans forward for the first unvisited step of the current mission and
                    // restarts the check there; if none is found the index is left at Length and
                    // the method returns without raising OnEndEvents.
                    while (m_EventIndex < TutorialEvents.Length)
                    {
                        if (TutorialEvents[m_EventIndex].startAtMission == MissionsInfo.CurMissionIndex + 1 && !TutorialEvents[m_EventIndex].WasVisit)
                        {
                            CheckNextEvent();
                            return;
                        }

                        m_EventIndex++;
                    }

                    return;
                }
            }

            // Already-visited steps are skipped by recursion, one step per call.
            if (TutorialEvents[m_EventIndex].WasVisit)
            {
                m_EventIndex++;
                CheckNextEvent();
                return;
            }

            StartCoroutine(DelayShowing(TutorialEvents[m_EventIndex].DelayShowingText));
        }

        IEnumerator DelayShowing(float time)
        {
            // Disables all non-excluded colliders before the delay, so blocking steps lock the GUI
            // even while waiting; Next re-enables them.
            if (InputManager.Instance == null && TutorialEvents[m_EventIndex].blockOtherElement)
            {
                ChangeAllCollidersState(false);
            }

            // An open info, pause or tooltip screen postpones the step; AnyWindowOpen has already
            // subscribed a handler that restarts this coroutine when that screen closes.
            if (AnyWindowOpen())
            {
                yield break;
            }

			yield return new WaitForSeconds(time);

            TutorialTextWindow.CloseHandler del = null;

            // Checked again after the wait because a screen may have opened meanwhile; if so,
            // AnyWindowOpen again schedules a restart.
            if (AnyWindowOpen() == false)
            {
                if (TextWindowPrefab != null)
                {
                    TutorialTextWindow.CloseHandler inactiveHandler = null;
                    TutorialTextWindow.CloseHandler closeHandler = null;
                    TutorialTextWindow text = ShowTextWindow();

                    if (InputManager.Instance != null)
                    {
                        // With an InputManager its camera replaces the inspector-assigned
                        // GUICamera, which ShowBGHider also uses later.
                        GUICamera = InputManager.Instance.camera_;
                    }

                    UIButtonClick capitanBC = null;
                    if (TutorialEvents[m_EventIndex].CapitanCell != null)
                    {
                        // InitCapitanCell overwrites the step's GUIElement with a new click
                        // component on the captain cell, so the GUIElement branch below targets
                        // that cell.
                        capitanBC = InitCapitanCell();

                        if (TutorialEvents[m_EventIndex].UnselectUnit == true)
                        {
                            // This path calls InputManager.Instance directly, so it relies on an
                            // InputManager being present.
                            InputManager.Instance.SelectUnit(null, false);
                        }
                    }

                    if (TutorialEvents[m_EventIndex].GUIElement != null)
                    {
                        // Without an InputManager, an inactive target element cannot be clicked,
                        // so closing the text simply advances.
                        if (InputManager.Instance == null && !TutorialEvents[m_EventIndex].GUIElement.gameObject.activeSelf)
                        {
                            if (inactiveHandler == null)
                            {
                                inactiveHandler = new TutorialTextWindow.CloseHandler(Next);
                            }

                            text.OnClose += inactiveHandler;
                        }
                        else
                        {
                           
                            if (closeHandler == null)
                            {
                                // After the text closes, the target is prepared for a click:
                                // isolated by blocking, highlighted, and given a one-shot click
                                // handler that undoes all of this and calls Next.
                                closeHandler = new TutorialTextWindow.CloseHandler(() =>
                                {
                                    GameObject hider = null;
                                    Vector3 oldPos = Vector3.zero;
                                    BoxCollider[] colliders = null;

                                    if (capitanBC != null)
                                    {
                                        // The collider added by InitCapitanCell starts disabled
                                        // and only becomes clickable once the text window is gone.
                                        capitanBC.collider.enabled = true;
                                    }

                                    if (TutorialEvents[m_EventIndex].blockOtherElement)
                                    {
                                        if (HideOtherObjectScreenPrefab != null)
                                        {
                                            // The hider variant lifts the element in front of a
                                            // full-screen blocker; oldPos is kept so the click
                                            // handler can move it back.
                                            InputManager.Instance.EnableMovingInput = false;

                                            oldPos = TutorialEvents[m_EventIndex].GUIElement.transform.position;
                                            hider = ShowBGHider();
                                            TutorialEvents[m_EventIndex].GUIElement.gameObject.SetActive(true);

                                            if (TutorialEvents[m_EventIndex].GUIElement.collider != null)
                                            {
                                                TutorialEvents[m_EventIndex].GUIElement.collider.enabled = true;
                                            }
                                        }
                                        else if (InputManager.Instance != null)
                                        {
                                            // Toggles every BoxCollider except the element's; the
                                            // click handler toggles the same array again, which
                                            // restores each collider's previous state.
                                            colliders = FindObjectsOfType(typeof(BoxCollider)) as BoxCollider[];
                                            ChangeColiderState(colliders);
                                        }
                                        else if (TutorialEvents[m_EventIndex].GUIElement.collider != null)
                                        {
                                           // Without an InputManager DelayShowing already disabled
                                           // all colliders, so only the target is turned back on.
                                           TutorialEvents[m_EventIndex].GUIElement.collider.enabled = true;
                                        }
                                    }

                                    GameObject selection = null;

                                    UITexture cur = TutorialEvents[m_EventIndex].GUIElement.GetComponent<UITexture>();
                                    // Captured before AddBlinking swaps in a copied material, so
                                    // the click handler can put the original back.
                                    Material matOld = cur.material;

                                    Blinking blink = AddBlinking();

                                    if (SelectionElementAnimation != null)
                                    {
                                        selection = ShowSelectionObject();
                                    }

                                    // Declared first so the delegate can unsubscribe itself,
                                    // making the handler run only on the first click.
                                    UIButtonClick.MouseUpClickHeadler mouseUp = null;

                                    mouseUp = mouseUp + delegate
                                    {
                                        TutorialEvents[m_EventIndex].GUIElement.OnMouseUpClick -= mouseUp;

                                        if (selection != null)
                                        {
                                            Destroy(selection);
                                        }

                                        if (blink != null)
                                        {
                                            cur.material = matOld;
                                            Destroy(blink);
                                        }

                                        if (hider != null)
                                        {
                                            TutorialEvents[m_EventIndex].GUIElement.transform.position = oldPos;

                                            if (TutorialEvents[m_EventIndex].CapitanCell != null)
                                            {
                                                UnitView uv = FindObjectOfType(typeof(UnitView)) as UnitView;
                                                // Returns the unit view background from the captain
                                                // cell, where ShowBGHider put it, to the cell's
                                                // parent.
                                                uv.BG.transform.parent = TutorialEvents[m_EventIndex].CapitanCell.transform.parent;
                                            }

                                            Destroy(hider);
                                        }
                                        else if (colliders != null)
                                        {
                                            ChangeColiderState(colliders);
                                        }

                                        Next();
                                    };

                                    // The handler goes on the captain cell's click component when
                                    // one exists; GUIElement was already replaced by it in
                                    // InitCapitanCell.
                                    if (TutorialEvents[m_EventIndex].CapitanCell == null)
                                    {
                                        TutorialEvents[m_EventIndex].GUIElement.OnMouseUpClick += mouseUp;
                                    }
                                    else
                                    {
                                        capitanBC.OnMouseUpClick += mouseUp;
                                    }
                                });
                            }

                            text.OnClose += closeHandler;
                        }
                    }
                    else
                    {
                        if (del == null)
                        {
                            // Steps without a target element advance as soon as the text window
                            // closes.
                            del = new TutorialTextWindow.CloseHandler(Next);
                        }

                        text.OnClose += del;
                    }
                }
            }
        }

        TutorialTextWindow ShowTextWindow()
        {
            if (InputManager.Instance != null)
            {
                // Camera movement is disabled while the text is shown; the OnClose handler added
                // below turns it back on.
                InputManager.Instance.EnableMovingInput = false;
            }

            GameObject obj = NGUITools.AddChild(GUICamera, TextWindowPrefab);            

            if (Scale != Vector3.zero)
            {
                obj.transform.localScale = Scale;
            }            

            // Pushes the window along z by 1, or by Scale.x when a scale is set; for Scale (2,2,2)
            // the local scale becomes 2 and z grows by 2.
            obj.transform.localPosition += Scale == Vector3.zero ? new Vector3(0, 0, 1) : new Vector3(0, 0, Scale.x);            

            TutorialTextWindow wind = obj.GetComponent<TutorialTextWindow>();
            wind.Text.text = LocalizationManager.GetText(TutorialEvents[m_EventIndex].TextId);
            wind.TitleText.text = LocalizationManager.GetText(TutorialEvents[m_EventIndex].TitleTextId).ToUpper();
            
            if (InputManager.Instance != null)
            {
                wind.OnClose += delegate()
                {
                    InputManager.Instance.EnableMovingInput = true;
                };
				// With an InputManager, any UIPanel on the window is removed.
				if (wind.gameObject.GetComponent<UIPanel>() != null) {
					Destroy(wind.gameObject.GetComponent<UIPanel>());
				}
            }

            return wind;
        }

        Blinking AddBlinking()
        {
            // Returns null when the step asks for neither effect; callers check for null before
            // restoring anything.
            if (TutorialEvents[m_EventIndex].Scaling == false && TutorialEvents[m_EventIndex].ColorBlink == false)
            {
                return null;
            }
            Blinking blink = TutorialEvents[m_EventIndex].GUIElement.gameObject.AddComponent<Blinking>();
            blink.Speed = 0.7f;

            if (TutorialEvents[m_EventIndex].ColorBlink == true)
            {
                UITexture texture = TutorialEvents[m_EventIndex].GUIElement.GetComponent<UITexture>();
                // The material is copied so that changing the shader affects only this element and
                // not others sharing the material.
                texture.material = new Material(texture.material);
                texture.material.shader = Shader.Find("Effect/TextureSelection");
                Color col = new Color(1.0f, 0.45f, 0.08f, 0.8f);
                // Blinks the outline color from fully transparent to an alpha of 0.8 at speed 0.7.
                blink.SetNGUIColor(new Color(col.r, col.g, col.b, 0), col, "_OutColor");
                blink.NGUISetWidth(1.12f);
            }

            if (TutorialEvents[m_EventIndex].Scaling == true)
            {
                Vector3 sv = TutorialEvents[m_EventIndex].GUIElement.transform.localScale;
                // Grows the element by 10 percent; a local scale of (1,1,1) targets (1.1,1.1,1.1).
                blink.SetDestinationScale(new Vector3(sv.x * 1.1f, sv.y * 1.1f, sv.z * 1.1f));
            }

            return blink;
        }

        /// <summary>
        /// Flips each collider rather than setting a fixed state, so calling it twice on the same
        /// array restores the start; the current step's target and null entries are skipped.
        /// </summary>
        private void ChangeColiderState(BoxCollider[] colliders)
        {           
           
            for (int i = 0;  i < colliders.Length; i++)
			{
                if (colliders[i] != null && colliders[i].gameObject != TutorialEvents[m_EventIndex].GUIElement.gameObject)
                {
                    colliders[i].enabled = !colliders[i].enabled;
                }
			}
        }

        /// <summary>
        /// Excluded colliders are matched by reference; each other BoxCollider in the scene is set
        /// to the given state.
        /// </summary>
        private void ChangeAllCollidersState(bool state)
        {
            BoxCollider[] colliders = FindObjectsOfType(typeof(BoxCollider)) as BoxCollider[];

            foreach (BoxCollider coll in colliders)
            {
                bool skip = false;
                if(ExcludeToDisable != null)
                {
                    for(int i = 0; i < ExcludeToDisable.Length; i++)
                    {
                        if(coll == ExcludeToDisable[i])
                        {
                            skip = true;
                        }
                    }
                }

                if (!skip)
                {
                    coll.enabled = state;
                }
            }
        }

        GameObject ShowBGHider()
        {
            // The blocker is created at the camera position, parented to it and moved 5 units
            // along world z.
            GameObject obj = Instantiate(HideOtherObjectScreenPrefab, GUICamera.transform.position, Quaternion.identity) as GameObject;
            obj.transform.parent = GUICamera.transform;
            obj.transform.position += new Vector3(0, 0, 5);

			Vector3 pos = TutorialEvents[m_EventIndex].GUIElement.transform.position;

            // The target is placed one unit less than the blocker in z so it stays visible and
            // clickable over it.
            pos.z = obj.transform.position.z - 1;

            if (TutorialEvents[m_EventIndex].CapitanCell != null)
            {
                UnitView uv = FindObjectOfType(typeof(UnitView)) as UnitView;
                // Moves the unit view background under the captain cell while it is highlighted;
                // the click handler reparents it back.
                uv.BG.transform.parent = TutorialEvents[m_EventIndex].CapitanCell.transform;
            }

            TutorialEvents[m_EventIndex].GUIElement.transform.position = pos;

            return obj;
        }

        GameObject ShowSelectionObject()
        {
			Vector3 pos = TutorialEvents[m_EventIndex].GUIElement.transform.position;

            pos.z = pos.z + 5;

            // The selection effect sits 5 units along z from the element and is parented to it so
            // it follows the element; the click handler destroys it.
            GameObject anim = Instantiate(SelectionElementAnimation, pos, Quaternion.identity) as GameObject;

            anim.transform.parent = TutorialEvents[m_EventIndex].GUIElement.transform;

            return anim;
        }

        UIButtonClick InitCapitanCell()
        {             
            var boxCollider = TutorialEvents[m_EventIndex].CapitanCell.gameObject.AddComponent<BoxCollider>();

            UIButtonClick capitanBC = TutorialEvents[m_EventIndex].CapitanCell.gameObject.AddComponent<UIButtonClick>();

            TutorialEvents[m_EventIndex].GUIElement = capitanBC;            
            boxCollider.enabled = false;

            // On click the added collider and component are removed, camera movement is re-enabled
            // and the first unit of the first faction is selected.
            capitanBC.OnMouseUpClick += () =>
            {
                Destroy(boxCollider);
                Destroy(capitanBC);
                Unit un = SceneManager.Instance.factions[0].Units[0];
                InputManager.Instance.EnableMovingInput = true;
                InputManager.Instance.SelectUnit(un, true);
            };

            return capitanBC;
        }

        private bool AnyWindowOpen()
        {
            // Only the first open screen found, in order info, pause, tooltip, gets a handler; it
            // clears that screen's static Instance and restarts DelayShowing for the current step.
            if(UnitsInfoScreen.Instance != null)
            {
                UnitsInfoScreen.CloseHandler handler = null;
                
                if(handler == null)
                {
                    handler = new UnitsInfoScreen.CloseHandler(() =>
                    {
                        UnitsInfoScreen.Instance = null;
                        StartCoroutine(DelayShowing(TutorialEvents[m_EventIndex].DelayShowingText));
                    });
                }

                UnitsInfoScreen.Instance.OnCloseEvent += handler;

                return true;
            }
            else if(PauseScreen.Instance != null)
            {
                PauseScreen.CloseHandler handler = null;

                if (handler == null)
                {
                    handler = new PauseScreen.CloseHandler(() =>
                    {
                        PauseScreen.Instance = null;
                        StartCoroutine(DelayShowing(TutorialEvents[m_EventIndex].DelayShowingText));
                    });
                }

                PauseScreen.Instance.OnClose += handler;

                return true;
            }
            else if (ToolTipWindow.Instance != null)
            {
                ToolTipWindow.CloseHandler handler = null;

                if (handler == null)
                {
                    handler = new ToolTipWindow.CloseHandler(() =>
                    {
                        ToolTipWindow.Instance = null;
                        StartCoroutine(DelayShowing(TutorialEvents[m_EventIndex].DelayShowingText));
                    });
                }

                ToolTipWindow.Instance.OnClose += handler;

                return true;
            }

            return false;
        }

        private void Next()
        {
            // Visit saving, exclusion reset and collider restore only happen without an
            // InputManager, matching where Awake loads the state.
            if (InputManager.Instance == null)
            {
                if (TutorialEvents[m_EventIndex].SaveVisit)
                {
                    TutorialEvents[m_EventIndex].WasVisit = true;
                    GameSettings.Instance.SetVisitGUITutorialEvent(m_EventIndex);

                    if (TutorialEvents[m_EventIndex].SaveAllPrevVisit)
                    {
                        // Walks from the current step back to the first, saving every earlier step
                        // that has no SaveVisit of its own and is not yet visited; their in-memory
                        // WasVisit flags stay unchanged.
                        for (int i = m_EventIndex; i >= 0; i--)
                        {
                            if (!TutorialEvents[i].SaveVisit && !TutorialEvents[i].WasVisit)
                            {
                                GameSettings.Instance.SetVisitGUITutorialEvent(i);
                            }
                        }
                    }
                }

                if (TutorialEvents[m_EventIndex].ClearExcludeDisableList == true)
                {
                    ExcludeToDisable = null;
                }

                if (TutorialEvents[m_EventIndex].blockOtherElement)
                {
                    // Undoes the disable done in DelayShowing, after the exclusion list may have
                    // been cleared, so cleared lists re-enable every BoxCollider.
                    ChangeAllCollidersState(true);
                }
            }

            if (TutorialEvents[m_EventIndex].ContinueAfterEndTurn == true)
            {
                // The step ends only when EndTurnerController raises OnDestroy; the index then
                // advances and the next step is checked.
                EndTurnerController.OnDestroy += new EndTurnerController.OnDestroyHandler(() =>
                    {
                        ++m_EventIndex;
                        CheckNextEvent();
                    });                
            }
            else
            {
                ++m_EventIndex;
                CheckNextEvent();
            }
        }

        public event EndEventsHandler OnEndEvents;
        int m_EventIndex = 0;
        public delegate void EndEventsHandler();
    }
}
