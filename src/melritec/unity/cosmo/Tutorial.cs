/*
 * Drives a step-by-step tutorial on easy missions from the TutorialEvents array, indexed by
 * m_EventIndex. CheckNextEvent either raises OnEndTutorial, which destroys this component, or
 * starts DelayShowing for the current event. DelayShowing waits, shows a localized text window and
 * places a move or shoot arrow on the event's cell. Unit callbacks, target death, window close or
 * TutorialGUI completion then call Next, which advances the index and repeats. While a unit-info,
 * pause or tooltip window is open, the step waits until that window closes.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using melritec.unity.NGUI.UI;
using melritec.unity.cosmo;
using melritec.unity.NGUI.Internal;

namespace melritec.unity.cosmo
{
public class Tutorial : MonoBehaviour
{
    public static Tutorial Instance = null;

    public delegate void EndTutorialHandler();
    public event EndTutorialHandler OnEndTutorial;

    public static bool inProgress = true;

    public TutorialEvent[] TutorialEvents;
    public GameObject TextWindowPrefab;

    public GameObject MoveAnimation;
    public GameObject ShootAnimation;
    public GameObject HideOtherObjectGUIScreenPrefab;


    private Unit m_TutorialUnit = null;
    /// <summary>
    /// Current event index; once it reaches TutorialEvents.Length, DestinationPoint,
    /// BlockingOtherPoint and GUITutorialsIsEmpty fall back to their defaults.
    /// </summary>
    private int m_EventIndex = 0;
    /// <summary>
    /// True only while DelayShowing waits out the event's delay; read through IsWaitining.
    /// </summary>
    private bool m_isWaitining = false;
    

    void Start()
    {
        // A second Tutorial logs an error but still replaces Instance.
        if (Instance != null) 
        {
            Debug.LogError("Tutorial Instance more then one!");
        }
        Instance = this;

        // On other difficulties no event runs, and the index is set to 100 so that, for arrays
        // shorter than that, the per-event properties report their defaults.
        if (MissionsInfo.CurMissionDifficulty != MissionDifficulty.Easy)
        {
            m_EventIndex = 100; //выйти из циклов проверки
            return;
        }

        // Ending the tutorial removes this component from its GameObject.
        OnEndTutorial += delegate() { Destroy(this); };

        // With no events nothing starts and OnEndTutorial is never raised.
        if( TutorialEvents != null && TutorialEvents.Length > 0 )
            CheckNextEvent();
    }


    /// <summary>
    /// Arrow cell of the current event, with ArrowMapPos truncated to integers, e.g. (3.7, 2.0)
    /// gives Point(3, 2); past the last event it is Point.Unspecified. The empty setter leaves it
    /// read-only from outside.
    /// </summary>
    public Point DestinationPoint
    {
        get {
            return m_EventIndex < TutorialEvents.Length ? new Point((int)TutorialEvents[m_EventIndex].ArrowMapPos.x, (int)TutorialEvents[m_EventIndex].ArrowMapPos.y) : Point.Unspecified;
        }
        private set { }
    }

    /// <summary>
    /// Whether the current event asks to block other cells; false past the last event.
    /// </summary>
    public bool BlockingOtherPoint
    {
        get
        {
            return m_EventIndex < TutorialEvents.Length ? TutorialEvents[m_EventIndex].blockOtherCell : false;
        }
        private set { }
    }


    public bool IsWaitining { get { return m_isWaitining; } }

    void CheckNextEvent()
    {        
        // Past the last event, listeners are told the tutorial ended instead of a new step
        // starting.
        if (m_EventIndex >= TutorialEvents.Length)
        {
            if (OnEndTutorial != null)
                OnEndTutorial();
            return;
        }

        StartCoroutine(DelayShowing( TutorialEvents[m_EventIndex].DelayShowingText ));
    }

    /// <summary>
    /// Waits the event's delay, shows its text window, then wires the arrow and the callbacks that
    /// lead to Next.
    /// </summary>
    IEnumerator DelayShowing(float time)
    {
        // If a window is open, AnyWindowOpen has already subscribed a restart of this coroutine to
        // that window's close, so nothing more happens now.
        if (!AnyWindowOpen())//делать ли задержку. не делать при открытых всплывающих окнах
        {
            // The end-turn button's collider is off so the turn cannot be ended while the step is
            // pending.
            InputManager.Instance.bEnd.collider.enabled = false;
            m_isWaitining = true;
            yield return new WaitForSeconds(time); 
            m_isWaitining = false;

            // Checked again because a window may have opened during the wait.
            if (!AnyWindowOpen() && TextWindowPrefab != null)
            {
                TutorialTextWindow textWindow = ShowTextWindow();

                // The tutorial unit is the first unit of the first faction, if one exists yet.
                if (SceneManager.Instance != null && SceneManager.Instance.factions.Length > 0 && SceneManager.Instance.factions[0].Units.Count > 0)
                {
                    m_TutorialUnit = SceneManager.Instance.factions[0].Units[0];
                }


                // ArrowMapPos of (0,0) means no arrow, so such events skip the move and shoot
                // logic.
                if (DestinationPoint != new Point(0, 0))
                {
                    BaseObject objInCell = MapManager.Instance.GetObjectByCellIndex(DestinationPoint);

                    // An empty cell makes this a move step: the arrow appears when the text window
                    // closes, or at once without one, and the unit's EndMovePointTutorial removes
                    // it and advances.
                    if (MoveAnimation != null && objInCell == null)
                    {
                        GameObject MoveAnimationInst = null;

                        TutorialTextWindow.CloseHandler showArrow = delegate()
                        {
                            if (TutorialEvents[m_EventIndex].HalfTransparentOtherCell)
                            { HalfTransparentGrid(); }

                            // Bonus cells raise the arrow 2.5 units above the cell, others 1.
                            float offsetY = MapManager.Instance.GetMiscType(DestinationPoint) == MiscType.Bonus ? 2.5f : 1;

                            MoveAnimationInst = InstantiateEventAnimation(MoveAnimation, offsetY);
                        };

                        if (textWindow != null)
                            textWindow.OnClose += showArrow;
                        else 
                            showArrow();


                        // With no unit to listen to, the index is pushed to 100 and the coroutine
                        // stops.
                        if( m_TutorialUnit == null )
                        {
                            Debug.LogError("Unit don't create as this time. Try up delayShowingText value");
                            m_EventIndex = 100; //выйти из циклов проверки
                            yield break;
                        }
                        else
                            m_TutorialUnit.EndMovePointTutorial += delegate()
                            {
                                Destroy(MoveAnimationInst);
                                if (GUITutorialsIsEmpty())
                                {
                                    Next();
                                }
                                else
                                {
                                    BeginExecuteGUITutorials();
                                }
                            };
                    }
                    else if (ShootAnimation != null && objInCell != null)
                    {
                        // A unit is needed here only when advancing waits for its
                        // EndShootTutorial.
                        if (m_TutorialUnit == null && TutorialEvents[m_EventIndex].DestroyArrowOnShootEnd)
                        {
                            Debug.LogError("Unit don't create as this time. Try up delayShowingText value");
                            m_EventIndex = 100; //выйти из циклов проверки
                            yield break;
                        }

                        GameObject ShootAnimationInst = null;
                        TutorialTextWindow.CloseHandler showArrow = delegate()
                        {
                            if (TutorialEvents[m_EventIndex].HalfTransparentOtherCell)
                            { HalfTransparentGrid(); }

                            ShootAnimationInst = InstantiateEventAnimation(ShootAnimation, 2.5f);
                            // An arrow that should outlive the shot is parented to the target so
                            // it follows it; the target's death then removes it and advances.
                            if (!TutorialEvents[m_EventIndex].DestroyArrowOnShootEnd)
                            {
                                ShootAnimationInst.transform.parent = objInCell.transform;
                            }
                        };

                        if (textWindow != null)
                            textWindow.OnClose += showArrow;
                        else
                            showArrow();

                        // Advances only when DestroyArrowOnShootEnd is false and the arrow was
                        // created; otherwise the unit's shot end does it.
                        objInCell.onDeath += delegate() {
                            if (ShootAnimationInst != null && !TutorialEvents[m_EventIndex].DestroyArrowOnShootEnd)
                            {
                                Destroy(ShootAnimationInst);
                                if (GUITutorialsIsEmpty())
                                {
                                    Next();
                                }
                                else
                                {
                                    BeginExecuteGUITutorials();
                                }
                            }
                        };

                        if (TutorialEvents[m_EventIndex].DestroyArrowOnShootEnd)
                        {
                            m_TutorialUnit.EndShootTutorial += delegate()
                            {
                                Destroy(ShootAnimationInst);
                                if (GUITutorialsIsEmpty())
                                {
                                    Next();
                                }
                                else
                                {
                                    BeginExecuteGUITutorials();
                                }
                            };
                        }
                    }
                }
                else if (textWindow != null)
                {
                    // Events without a target cell continue when their text window closes.
                    textWindow.OnClose += ContinueAfterTextWindow;
                }
                else if (GUITutorialsIsEmpty())
                {
                    Next();
                }


                if (textWindow == null && !GUITutorialsIsEmpty() && DestinationPoint == new Point(0, 0))
                {
                    BeginExecuteGUITutorials(); // для событий не связанных с вычислениями ходов и стрельбы
                }
            }
        }
    }

    /// <summary>
    /// Adds a TutorialGUI that plays the current event's GUIEvents with the same prefabs; on
    /// completion it is removed at once and the tutorial advances.
    /// </summary>
    void BeginExecuteGUITutorials()
    {
        TutorialGUI guiTut = gameObject.AddComponent<TutorialGUI>();

        guiTut.GUICamera = InputManager.Instance.camera_;

        guiTut.HideOtherObjectScreenPrefab = HideOtherObjectGUIScreenPrefab; // префаб для блокировки ввода
        guiTut.TextWindowPrefab = TextWindowPrefab;

        guiTut.TutorialEvents = TutorialEvents[m_EventIndex].GUIEvents;

        guiTut.OnEndEvents += delegate()
        {
            DestroyImmediate(guiTut); //сразу же компонент чтоб не продолжал выполнятся и сохранялся и снова проигрывался при загрузке
            Next();
        };
    }

    bool GUITutorialsIsEmpty()
    {
        // True past the last event or when the current event's GUIEvents is null or empty.
        return m_EventIndex < TutorialEvents.Length && TutorialEvents[m_EventIndex].GUIEvents != null && TutorialEvents[m_EventIndex].GUIEvents.Length > 0 ? false : true;
    }

    TutorialTextWindow ShowTextWindow()
    {
        // An empty TextId means no window, and callers take their no-window paths.
        if (TutorialEvents[m_EventIndex].TextId.Length <= 0) return null;

        // Movement input stays off while the window is shown and is restored by the close handler
        // below.
        InputManager.Instance.EnableMovingInput = false;

        GameObject _TextWindow = melritec.unity.NGUI.Internal.NGUITools.AddChild(InputManager.Instance.camera_, TextWindowPrefab);
        _TextWindow.transform.localPosition += new Vector3(0.0f, 0.0f, 5.0f);
        
        Destroy(_TextWindow.GetComponent<UIPanel>());

        TutorialTextWindow _TutorialTextWindow = _TextWindow.GetComponent<TutorialTextWindow>();

        _TutorialTextWindow.TitleText.text = LocalizationManager.GetText( TutorialEvents[m_EventIndex].TitleTextId ).ToUpper();
        _TutorialTextWindow.Text.text = LocalizationManager.GetText( TutorialEvents[m_EventIndex].TextId );

        // Closing also spawns the event's bonus and unit; this handler is subscribed before the
        // caller's, so it runs first.
        _TutorialTextWindow.OnClose += delegate() { InputManager.Instance.EnableMovingInput = true; RespawnBonus(); RespawnUnit(); };

        return _TutorialTextWindow;
    }

    /// <summary>
    /// Schedules a one-time spawn of RespUnit on RespTile in that unit's faction, from the current
    /// round and difficulty; needs both fields set.
    /// </summary>
    void RespawnUnit()
    {
        if(TutorialEvents[m_EventIndex].RespUnit != null && TutorialEvents[m_EventIndex].RespTile != null)
        {
            RespawnPoint resp = TutorialEvents[m_EventIndex].RespTile.gameObject.AddComponent<RespawnPoint>();
            resp.unitToSpawn = TutorialEvents[m_EventIndex].RespUnit.gameObject;
            resp.faction = TutorialEvents[m_EventIndex].RespUnit.FactionId;
            resp.startingFrom = SceneManager.Instance.RoundId;
            resp.difficulty = MissionsInfo.CurMissionDifficulty;
            resp.spawnCondition = SpawnCondition.Once;
            resp.UpdateStart();
            SceneManager.Instance.AddSpawn(resp);
        }
    }

    void RespawnBonus()
    {
        // Max on either enum counts as unset, so a bonus spawns only with the flag, a tile, and
        // both type and parameter chosen.
        if (TutorialEvents[m_EventIndex].isRespBonus && TutorialEvents[m_EventIndex].RespTile != null && TutorialEvents[m_EventIndex].RespBonusType != BonusInfoType.Max && TutorialEvents[m_EventIndex].RespBonusParam != BonusInfoParam.Max)
        {
            BonusManager.Instance.Spawn(TutorialEvents[m_EventIndex].RespTile.MapPosition, TutorialEvents[m_EventIndex].RespBonusType,
                                    TutorialEvents[m_EventIndex].RespBonusParam);
        }
    }

    /// <summary>
    /// Places the arrow prefab above the target cell by the given height and queues "arrow_idle" on
    /// its first child, which the prefab must have.
    /// </summary>
    GameObject InstantiateEventAnimation(GameObject Anim, float offset)
    {
        Vector3 pos = MapManager.Instance.GetPositionByCellIndex(DestinationPoint, false);
        pos.y += offset;
        GameObject inst = Instantiate(Anim, pos, Quaternion.identity) as GameObject;
        inst.transform.GetChild(0).animation.CrossFadeQueued("arrow_idle");
        return inst;
    }

    /// <summary>
    /// Gives each selection-grid cell its own material copy and lowers alpha by 0.5 on every cell
    /// except the destination.
    /// </summary>
    void HalfTransparentGrid()
    {
        HexGridController _HexGridController = InputManager.Instance.groundPlane.GetComponent<HexGridController>();
        
        var allCellCoord = _HexGridController.GetSelectionGrids();
        for (int x = 0; x < allCellCoord.Length; x++)
        {
            if (allCellCoord[x] != null)
            {
                for (int y = 0; y < allCellCoord[x].Length; y++)
                {
                    GameObject gridPart = _HexGridController.GetSelectionGridObject(x, y);

                    if (gridPart == null || gridPart.transform.childCount <= 0) continue;
                    GameObject gridPartChild = gridPart.transform.GetChild(0).gameObject;
                    gridPartChild.renderer.material = new Material(gridPartChild.renderer.material);

                    Point p = allCellCoord[x][y];
                    if (p != DestinationPoint)
                    {
                        gridPartChild.renderer.material.color -= new Color(0, 0, 0, 0.5f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Checks unit-info, pause and tooltip windows in that order; for the first one open, it
    /// subscribes a handler that clears its Instance and restarts DelayShowing for the current
    /// event.
    /// </summary>
    private bool AnyWindowOpen()
    {
        if (UnitsInfoScreen.Instance != null)
        {
            UnitsInfoScreen.Instance.OnCloseEvent += delegate () { UnitsInfoScreen.Instance = null; StartCoroutine(DelayShowing(TutorialEvents[m_EventIndex].DelayShowingText)); };
            return true;
        }
        if (PauseScreen.Instance != null)
        {
            PauseScreen.Instance.OnClose += delegate () { PauseScreen.Instance = null; StartCoroutine(DelayShowing(TutorialEvents[m_EventIndex].DelayShowingText)); };
            return true;
        }
        if (ToolTipWindow.Instance != null)
        {
            ToolTipWindow.Instance.OnClose += delegate () { ToolTipWindow.Instance = null; StartCoroutine(DelayShowing(TutorialEvents[m_EventIndex].DelayShowingText)); };
            return true;
        }

        return false;
    }

    /// <summary>
    /// The only place the index is incremented.
    /// </summary>
    private void Next()
    {
        m_EventIndex++;
        CheckNextEvent();
    }

    /// <summary>
    /// Close handler for text-only events: run the GUI sub-events if any, otherwise move to the
    /// next event.
    /// </summary>
    private void ContinueAfterTextWindow()
    {
        if (GUITutorialsIsEmpty())
        {
            Next();
            return;
        }

        BeginExecuteGUITutorials();
    }

}
}
