/*
 * Runs the unit-selection screen: it spawns one display model per unit type, lets the player pick,
 * inspect, upgrade and spin the selected model, and moves units into and out of the squad bar
 * owned by ChooseUnits. Awake swaps the inspector list for live instances, and later code indexes
 * that list and the six-entry pose arrays by (int)UnitClassType. Clicks and short taps select
 * models or bar cells. A press held for 0.1 s (Tap) arms a drag, and MoveIcon and the mouse-up
 * branch of Update then either move a bar cell or carry a new icon from the 3D view into the bar.
 * Selection state is shared through this class's fields and the static fields and Instance of
 * ChooseUnits.
 */
using System.Collections.Generic;
using UnityEngine;
using melritec.unity.NGUI.UI;
using melritec.unity.NGUI.Use;

namespace melritec.unity.cosmo.chooseUnitsScene
{
    public class Vehicles3D : MonoBehaviour
    {
        /// <summary>
        /// Turns every slot of unitVehiclesPrefabs into a live, frozen instance. Slot ind becomes
        /// type (UnitClassType)ind, so the list must not have more entries than the six-element
        /// unitVehiclesPos and unitVehiclesRot arrays.
        /// </summary>
        void Awake()
        {
            Log.message("Vehicles3D.Awake");
            // Set before anything else so other components can reach this object through the
            // static field.
            Instance = this;

            // createUnit writes each new instance back into the same slot, so the loop count stays
            // the same while the list contents change from prefabs to scene objects.
            for (int ind = 0; ind < unitVehiclesPrefabs.Count; ind++)
            {
                Unit newUnit = createUnit((UnitClassType)ind);
                newUnit.UnitShadow.SetActive(false);
            }
        }

        /// <summary>
        /// Runs after every Awake, so all display models exist before the default selection is
        /// made.
        /// </summary>
        void Start()
        {
            Log.message("Vehicles3D.Start");
            // The field is static and survives scene reloads, so it is reset to the first slot
            // here.
            selectedUnitName = 0;
            secondClickStop = true;
            SelectUnit();
            // Runs after SelectUnit, so the selection code above must not need panel.
            panel = chooseUnits.GetComponent<ChooseUnits>();

            // The upgrade button state is taken from slot 0 even when SelectUnit picked slot 1.
            Unit firstUnit = unitVehiclesPrefabs[0].GetComponent<Unit>();
            int cost = ((firstUnit == null || firstUnit.nextUpgradeUnit == null) ? (0) : (firstUnit.nextUpgradeCost));
            panel.upgrade.gameObject.SetActive((cost != 0 && cost <= GameSettings.Instance.Money));
        }

        /// <summary>
        /// Spawns the display model for one type, stores it in slot (int)pType and returns its
        /// Unit, which is left disabled so the model only shows and does no game logic.
        /// </summary>
        private Unit createUnit(UnitClassType pType)
        {
            Color c = Color.white;
            GameObject newUnit = (GameObject)Instantiate(PrefabsLibrary.Instance.GetUnitPrefab(pType));
            unitVehiclesPrefabs[(int)pType] = newUnit;

            newUnit.transform.position = unitVehiclesPos[(int)pType];
            // Rotate adds this Euler offset to the prefab's own rotation instead of replacing it.
            newUnit.transform.Rotate(unitVehiclesRot[(int)pType]);

            Unit unit = newUnit.GetComponent<Unit>();

            foreach (MeshRenderer mr in unit.GetComponentsInChildren<MeshRenderer>())
            {
                // Reading .material gives each renderer its own material copy, so tinting here
                // does not change the shared prefab material.
                mr.material.color = c;
            }

            foreach (SkinnedMeshRenderer smr in unit.GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                smr.material.color = c;
            }

            // Turns off Unit and its animation manager so the model stays static and Update can
            // pose and spin it directly.
            unit.enabled = false;
            unit.GetComponent<UnitAnimationManager>().enabled = false;

            // These four types get a per-type scale. RangeTank and Support keep the prefab's
            // scale.
            if (unit.unitType == UnitClassType.Arta) unit.gameObject.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
            if (unit.unitType == UnitClassType.MeleeTank) unit.gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            if (unit.unitType == UnitClassType.Fighter) unit.gameObject.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
            if (unit.unitType == UnitClassType.Airplane) unit.gameObject.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);

            unit.gameObject.transform.parent = ChooseUnits.Instance.parent.transform;

            return unit;
        }

        /// <summary>
        /// Assigned in Awake; the last instance to wake wins.
        /// </summary>
        public static Vehicles3D Instance;

        /// <summary>
        /// Index into unitVehiclesPrefabs of the last clicked display slot. OnUnitClick stores
        /// IndexOf's result here, which is -1 when the clicked unit is not one of the display
        /// instances.
        /// </summary>
        public static int selectedUnitName = 0;
        public GameObject SelectedUnitBG;
        public float rotSpeed = 10f;
        /// <summary>
        /// Number of bar boxes that stand for a parameter's maximum value in showUnitInfoLine.
        /// </summary>
        public int paramsBoxCounter = 8;

        /// <summary>
        /// Total spin angle in degrees of the selected model since it was selected. Update applies
        /// it to the saved pose every frame.
        /// </summary>
        float curRotDeg;

        /// <summary>
        /// This array and the next three hold one entry per unit type, indexed by
        /// (int)UnitClassType.
        /// </summary>
        public Vector3[] unitRotAxis = { new Vector3(0, 1f, 0), new Vector3(0, 1f, 0), new Vector3(0, 1f, 0), new Vector3(0, 1f, 0), new Vector3(0, 1f, 0), new Vector3(0, 1f, 0) };
        public Vector3[] unitRotPoint = { new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0) };
        public Vector3[] unitVehiclesRot = { new Vector3(40, 130, 340), new Vector3(20, 140, 340), new Vector3(25, 130, 330), new Vector3(0, 110, 0), new Vector3(0, 310, 0), new Vector3(350, 350, 10) };
        public Vector3[] unitVehiclesPos = { new Vector3(-3.4f, 2, -3.5f), new Vector3(0, 2.5f, -3.5f), new Vector3(3, 2.6f, -3.5f), new Vector3(-3.4f, -1.5f, -3.4f), new Vector3(0, -1.5f, -3.3f), new Vector3(2.7f, -1.5f, -4.5f) };

        /// <summary>
        /// Filled with prefabs in the inspector. After Awake, slot i holds the scene instance of
        /// type i.
        /// </summary>
        public List<GameObject> unitVehiclesPrefabs = new List<GameObject>();

        /// <summary>
        /// Per-type position for the rotating highlight, indexed by (int)unitType and assigned to
        /// the world position.
        /// </summary>
        public List<Vector3> SelectionLocalPos = new List<Vector3>();
        /// <summary>
        /// One grade badge per upgrade level, indexed by Unit.level. Exactly one is shown at a
        /// time.
        /// </summary>
        public List<GameObject> unitGradeTextures = new List<GameObject>();
        public float BGRotationSpeed = 30f;

        public ChooseUnits chooseUnits;
        public UILabel unitDescription;
        public AudioSource sourceClick ;
        public GameObject unitInfoLinePrefab;

        /// <summary>
        /// Pool of stat rows, grown on demand and reused. Rows past the current unit's stat count
        /// are disabled rather than destroyed.
        /// </summary>
        private List<UnitInfoLine> unitInfoLines = new List<UnitInfoLine>();

        public UISprite names;

        /// <summary>
        /// Pose of the selected model before spinning, restored when another unit is selected and
        /// used as the base for each frame's spin.
        /// </summary>
        private Unit selectedUnit;
        private Vector3 selectedUnitPos;
        private Quaternion selectedUnitRot;

        /// <summary>
        /// Length in seconds of the window in which a second tap on the same model adds it to the
        /// bar.
        /// </summary>
        private float doubleClickTimeout = 0.2f;
        /// <summary>
        /// Cleared by a tap and set again when trapDoubleClicks ends, so only one selection tap per
        /// window is acted on.
        /// </summary>
        private bool clickEnable = true;

        private ChooseUnits panel;
        /// <summary>
        /// False during a double-tap window. getMouseClickUnit only updates selectedUnitName while
        /// it is true.
        /// </summary>
        private bool secondClickStop;

        /// <summary>
        /// World position of the bar cell under the last mouse-down. TurnBack and the swap use it
        /// to put cells back.
        /// </summary>
        private Vector3 startPosition;
        /// <summary>
        /// Bar cell currently being dragged. cellFirst is the cell pressed but not yet dragged, and
        /// moveUnitIcon is a new icon dragged out of the 3D view.
        /// </summary>
        private GameObject moveCell;
        private GameObject cellFirst;
        private GameObject moveUnitIcon;
        /// <summary>
        /// Set once a drag starts, or a 3D press turns into an icon, so MoveIcon does not start a
        /// second drag during the same press.
        /// </summary>
        private bool noDragIcon = false;
        /// <summary>
        /// Set by Tap 0.1 s after a press and cleared on release. MoveIcon only runs while it is
        /// true.
        /// </summary>
        private bool m_dragIcon = false;
        /// <summary>
        /// Enlarged size of a dragged icon. Cells rest at 84x84, so this doubles them.
        /// </summary>
        private Vector3 newScale = new Vector3(168, 168, 1);

        public Unit SelectedUnit
        {
            get { return selectedUnit; }
        }

        /// <summary>
        /// Fills pooled row `index`, creating rows as needed, with bar lengths scaled so the
        /// parameter's maximum maps to paramsBoxCounter boxes. With 8 boxes, a maximum of 200 and a
        /// health of 100, value becomes 8/200*100 = 4 boxes, and an upgraded health of 150 becomes
        /// 6.
        /// </summary>
        private void showUnitInfoLine(UnitInfoParams paramInfo, float value, float upValue, int index, int upgradeCost)
        {
            // Rows are only ever requested in order 0,1,2..., so adding a single row is enough to
            // make `index` valid.
            if (index>=unitInfoLines.Count)
            {
                unitInfoLines.Add(((GameObject)Instantiate(unitInfoLinePrefab) ).GetComponent<UnitInfoLine>() );
            }
            unitInfoLines[index].Init(
                    index,
                    PrefabsLibrary.Instance.GetLocalizationParamName(paramInfo),
                    ((float)paramsBoxCounter) / PrefabsLibrary.Instance.GetMaxParamValue(paramInfo) * value,
                    ((float)paramsBoxCounter) / PrefabsLibrary.Instance.GetMaxParamValue(paramInfo) * upValue,
                    upgradeCost
                );
            unitInfoLines[index].Enable(true);
            unitInfoLines[index].transform.parent = ChooseUnits.Instance.parent.transform;
        }   

        /// <summary>
        /// Writes one row per stat for the unit's type, numbering rows with num, then hides any
        /// pooled rows left over from a unit that showed more stats.
        /// </summary>
        public void ShowUnitInfo(Unit unit)
        {
            int num = 0;
            // Upgrade values are read only when an upgrade exists and costs something. Otherwise
            // every upgrade value passed below is 0.
            Unit nextUnit = (unit.nextUpgradeCost > 0 && unit.nextUpgradeUnit != null) ? (unit.nextUpgradeUnit.GetComponent<Unit>()) : null;

            switch (unit.unitType)
            {
                case UnitClassType.Airplane:
                case UnitClassType.MeleeTank:
                case UnitClassType.RangeTank:
                case UnitClassType.Fighter:
                case UnitClassType.Arta:
                    showUnitInfoLine(UnitInfoParams.Health,          unit.health,               (nextUnit == null) ? 0 : nextUnit.health,               num++, unit.nextUpgradeCost);
                    showUnitInfoLine(UnitInfoParams.Damage,           unit.damage,               (nextUnit == null) ? 0 : nextUnit.damage,               num++, unit.nextUpgradeCost);
                    showUnitInfoLine(UnitInfoParams.AttackRange,       unit.shootRadius,          (nextUnit == null) ? 0 : nextUnit.shootRadius,          num++, unit.nextUpgradeCost);
                    showUnitInfoLine(UnitInfoParams.MoveRange,         unit.moveRadius,           (nextUnit == null) ? 0 : nextUnit.moveRadius,           num++, unit.nextUpgradeCost);
                    showUnitInfoLine(UnitInfoParams.Ammo,           unit.ammo,           (nextUnit == null) ? 0 : nextUnit.ammo,           num++, unit.nextUpgradeCost);
                    break;

                case UnitClassType.Support:
                    showUnitInfoLine(UnitInfoParams.Health,          unit.health,               (nextUnit == null) ? 0 : nextUnit.health,               num++, unit.nextUpgradeCost);
                    showUnitInfoLine(UnitInfoParams.MoveRange,         unit.moveRadius,           (nextUnit == null) ? 0 : nextUnit.moveRadius,           num++, unit.nextUpgradeCost);
                    // Support units must be HealUnit instances, and so must their upgrade prefabs,
                    // for these casts to succeed.
                    showUnitInfoLine(UnitInfoParams.RestoreHP,       ((HealUnit)unit).addHP,        (nextUnit == null) ? 0 : ((HealUnit)nextUnit).addHP,    num++, unit.nextUpgradeCost);
                    break;

                default:
                    // An unknown type writes no rows, so the loop below hides every pooled row.
                    Log.error("Vehicles3D.showUnitInfo unknown unit type {0}", unit.unitType);
                    break;
            }

            // After a five-stat unit, showing Support writes rows 0 to 2 and this loop hides rows
            // 3 and 4.
            for(; num<unitInfoLines.Count; num++)
            {
                unitInfoLines[num].Enable(false);
            }
        }
        

        /// <summary>
        /// Handles a tap on squad-bar slot barIndex. It shows the display model of the unit's type,
        /// moves the slot highlight, and sets the remove, add and upgrade buttons for a unit
        /// already in the bar.
        /// </summary>
        public void OnUnitClick(Unit unit, int barIndex)
        {
            // A null unit means the tap refers to whatever is already selected.
            if (unit == null) unit = selectedUnit;
            SelectUnit(unit.unitType);
            sourceClick.volume = GameSettings.effectVolume;
            sourceClick.Play();

            // Only one selection frame is active at a time. A negative
            // ChooseUnits.selectionRamIndex means no frame is active yet.
            int p = barIndex;
            if (p != ChooseUnits.selectionRamIndex)
            {
                if (ChooseUnits.selectionRamIndex < 0) //ничего не выбрано
                {
                    panel.selectionRam[p].gameObject.SetActive(true);
                    ChooseUnits.selectionRamIndex = p;
                }
                else
                {
                    panel.selectionRam[ChooseUnits.selectionRamIndex].gameObject.SetActive(false);
                    panel.selectionRam[p].gameObject.SetActive(true);
                    ChooseUnits.selectionRamIndex = p;
                }
            }

            if (unitVehiclesPrefabs.IndexOf(unit.gameObject) != selectedUnitName)
            {
                selectedUnitName = unitVehiclesPrefabs.IndexOf(unit.gameObject);
            }

            ChooseUnits.selectedInBarUnit = barIndex;

            // The unit comes from the bar, so it can be removed but not added again.
            panel.removeB.gameObject.SetActive(true);
            panel.addB.gameObject.SetActive(false);

            int cost = ((unit == null || unit.nextUpgradeUnit == null) ? (0) : (unit.nextUpgradeCost));
            // The upgrade is offered only when it has a cost and the player can pay it. A cost of
            // 300 with 250 money hides the button.
            panel.upgrade.gameObject.SetActive((cost != 0 && cost <= GameSettings.Instance.Money));

            ChooseUnits.selUnit = unit;
        }

        
        /// <summary>
        /// Default selection: slot 0, or slot 1 when the first collider of ChooseUnits is inactive.
        /// </summary>
        public void SelectUnit()
        {
            if (!ChooseUnits.Instance.Colliders[0].gameObject.activeSelf)
            {
                SelectUnit(unitVehiclesPrefabs[1].GetComponent<Unit>());
            }
            else
            {
                SelectUnit(unitVehiclesPrefabs[0].GetComponent<Unit>());
            }
        }

        public void SelectUnit(UnitClassType pType)
        {
            SelectUnit(FindUnitByType(pType));
        }

        /// <summary>
        /// Makes unit the shown selection. It resets the previous model's spun pose, saves the new
        /// pose, refreshes stats, description, grade badge and name sprite, and accepts null to
        /// clear the selection.
        /// </summary>
        public void SelectUnit(Unit unit)
        {
            // Reselecting the same unit would overwrite the saved pose with a spun one, so it is
            // ignored.
            if (selectedUnit == unit) return;

            if (selectedUnit != null)
            {
                selectedUnit.transform.position = unitVehiclesPos[(int)selectedUnit.unitType];
                selectedUnit.transform.rotation = selectedUnitRot;
                selectedUnit.transform.position = selectedUnitPos;
            }

            if (unit != null)
            {
                int ind = (int)unit.unitType;

                SelectedUnitBG.transform.position = SelectionLocalPos[ind];

                // Saved before any spin so Update and the next selection can return the model to
                // this pose.
                selectedUnitRot = unit.transform.rotation;
                selectedUnitPos = unit.transform.position;
                curRotDeg = 0;
                ShowUnitInfo(unit);
            }

            selectedUnit = unit;
            // Called before the null return, so ChooseUnits is also told when the selection is
            // cleared.
            ChooseUnits.Instance.CheckUnitUpgrade(unit);
            if (selectedUnit == null) return;
            unitDescription.text = LocalizationManager.GetText(selectedUnit.unitType.ToString());

            foreach (GameObject gradeText in unitGradeTextures) { gradeText.SetActive(false); }
            // level must be a valid index into unitGradeTextures.
            unitGradeTextures[selectedUnit.level].SetActive(true);

            LocalizationManager.GetSprite(names, selectedUnit.unitType.ToString() + "_");
            // The name sprite's collider is enabled so its bounds can be read below to place the
            // badge.
            if (!names.gameObject.collider.enabled) names.collider.enabled = true;
            // Puts the badge 3 units to the left of the name's right edge, keeping the badge's own
            // height and depth.
            Vector3 gradePos = new Vector3(names.gameObject.collider.bounds.max.x - 3f, unitGradeTextures[selectedUnit.level].transform.position.y, unitGradeTextures[selectedUnit.level].transform.position.z);
            unitGradeTextures[selectedUnit.level].transform.position = gradePos;

        }


        /// <summary>
        /// Replaces the selected display model with a new instance after raising the stored level
        /// of its type, then selects the new instance and updates the upgrade button.
        /// </summary>
        public void OnUpgrade()
        {
            // Money and cost are read before AddUnitLevel, and the type before the old object is
            // destroyed, because the old unit is not used after that.
            int money = GameSettings.Instance.Money;
            int upgCost = selectedUnit.nextUpgradeCost;
            UnitClassType uType = selectedUnit.unitType;

            Destroy(selectedUnit.gameObject);
            GameSettings.Instance.AddUnitLevel(uType);

            Unit newUnit = createUnit(uType);
            // Matches the shadow state set in Awake for display models.
            newUnit.UnitShadow.SetActive(false);

            SelectUnit(newUnit);
            ChooseUnits.selUnit = newUnit;

            Log.message("OnUpgrade type={0} lvl={1}", uType, GameSettings.Instance.GetUnitLevel(uType));

            // selectedUnit is now the new instance, so this compares the money left after the paid
            // cost with the next level's cost. With 1000 money, a paid cost of 400 and a next cost
            // of 700, 600 <= 700 hides the button.
            if (money - upgCost <= selectedUnit.nextUpgradeCost)
            {
                panel.upgrade.gameObject.SetActive(false);
            }
            if (upgCost == 0)
            {
                panel.upgrade.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Linear search over the display slots for the first instance of pType. Logs an error and
        /// returns null when none matches.
        /// </summary>
        public Unit FindUnitByType(UnitClassType pType)
        {
            foreach (GameObject prefab in unitVehiclesPrefabs)
            {
                Unit unit = prefab.GetComponent<Unit>();
                if (unit.unitType == pType)
                {
                    return unit;
                }
            }

            Log.error("Vehicles3D.FindUnitByType unknown type {0}", pType);
            return null;
        }


        /// <summary>
        /// Each frame it handles touch taps, turns the highlight, keeps dragged icons under the
        /// pointer, runs press, hold and release for bar drags, and finally re-poses the spinning
        /// selected model.
        /// </summary>
        void Update()
        {
            updateControls();
            RotateBGSelection();
            RotateBGSelection();

            // Dragged objects follow the pointer in x and y at a fixed depth.
            if (moveCell != null)
            {
                moveCell.transform.position = new Vector3(Camera.mainCamera.ScreenToWorldPoint(Input.mousePosition).x, Camera.mainCamera.ScreenToWorldPoint(Input.mousePosition).y, -50f);
            }
            if (moveUnitIcon != null)
            {
                moveUnitIcon.transform.position = new Vector3(Camera.mainCamera.ScreenToWorldPoint(Input.mousePosition).x, Camera.mainCamera.ScreenToWorldPoint(Input.mousePosition).y, -50f);
            }
            if (Input.GetMouseButtonDown(0))
            {
                Ray ray = Camera.mainCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    // Pressing a bar cell selects its slot at once and arms a possible drag: Tap
                    // sets m_dragIcon after 0.1 s unless release stops it first.
                    if (hit.collider.gameObject.GetComponent<ChooseUnitCell>())
                    {
                        startPosition = hit.collider.gameObject.transform.position;
                        ChooseUnits.selectedInBarUnit = hit.collider.gameObject.GetComponent<ChooseUnitCell>().barIndex;
                        cellFirst = hit.collider.gameObject;
                        ChooseUnits.Instance.cells[ChooseUnits.selectedInBarUnit].collider.enabled = true;
                        OnUnitClick(cellFirst.GetComponent<ChooseUnitCell>().unit, ChooseUnits.selectedInBarUnit);
                        StartCoroutine("Tap");
                    }
                    // A press on a 3D display model only arms a drag. Selection of that model
                    // comes from the tap path in updateControls or from MoveIcon.
                    if (hit.collider.gameObject.GetComponent<PositionInArray>())
                    {
                        StartCoroutine("Tap");
                    }
                }
            }
            if (Input.GetMouseButton(0))
            {
                // The drag continues only while exactly one touch is down.
                if (Input.touchCount == 1)
                {
                    if (m_dragIcon)
                    {
                        MoveIcon();
                    }
                }
            }
            if (Input.GetMouseButtonUp(0))
            {
                // Releasing before Tap finishes keeps m_dragIcon false, so a short press never
                // starts a drag.
                StopCoroutine("Tap");
                if (moveCell != null)
                {
                    Ray ray = Camera.mainCamera.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    // The dragged cell's own collider was disabled in MoveIcon, so this ray hits
                    // what lies under it.
                    if (Physics.Raycast(ray, out hit))
                    {
                        if (hit.collider.gameObject.GetComponent<ChooseUnitCell>())
                        {
                            ChooseUnitCell first = moveCell.GetComponent<ChooseUnitCell>();
                            ChooseUnitCell second = hit.collider.gameObject.GetComponent<ChooseUnitCell>();

                            // A swap is allowed only when one of the two cells is bar slot 0. Any
                            // other cell-to-cell drop sends the cell back.
                            if (first.barIndex == 0 || second.barIndex == 0)
                            {
                                Debug.Log("Replace");
                                first.transform.localScale = new Vector3(84, 84, 1);
                                first.transform.position = second.transform.position;
                                second.transform.position = startPosition;

                                // The slot arrays in ChooseUnits are swapped at both indices so
                                // they stay lined up with the cells. With barIndex 0 and 3,
                                // entries 0 and 3 trade places and the two cells take each other's
                                // index.
                                Unit tmp2 = ChooseUnits.Instance.selectedUnits[first.barIndex];
                                ChooseUnits.Instance.selectedUnits[first.barIndex] = ChooseUnits.Instance.selectedUnits[second.barIndex];
                                ChooseUnits.Instance.selectedUnits[second.barIndex] = tmp2;

                                int tmp = first.barIndex;
                                first.barIndex = second.barIndex;
                                second.barIndex = tmp;

                                bool tmp3 = ChooseUnits.Instance.unitsInBar[first.barIndex];
                                ChooseUnits.Instance.unitsInBar[first.barIndex] = ChooseUnits.Instance.unitsInBar[second.barIndex];
                                ChooseUnits.Instance.unitsInBar[second.barIndex] = tmp3;

                                GameObject tmpObj = ChooseUnits.Instance.emptyUnits[first.barIndex];
                                ChooseUnits.Instance.emptyUnits[first.barIndex] = ChooseUnits.Instance.emptyUnits[second.barIndex];
                                ChooseUnits.Instance.emptyUnits[second.barIndex] = tmpObj;

                                SelectUnit(first.unit);
                                ChooseUnits.selUnit = selectedUnit;
                                moveCell.collider.enabled = true;
                            }
                            else TurnBack();
                        }
                        else
                        {
                            Debug.Log(hit.collider.gameObject.name);
                            // Dropping on a listed bar cell that has no ChooseUnitCell sends the
                            // cell back. Any other hit, or no hit at all, removes the unit from
                            // its slot.
                            if (ChooseUnits.Instance.cells.Contains(hit.collider.gameObject)) { TurnBack(); }
                            else DeleteIcon();
                        }
                    }
                    else
                    {
                        DeleteIcon();
                    }
                    moveCell = null;
                    noDragIcon = false;
                }
                if (moveUnitIcon != null)
                {
                    Ray ray = Camera.mainCamera.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit))
                    {
                        // Dropping a new icon on a bar cell replaces that cell's unit: the cell's
                        // unit is selected and removed, then the dragged unit is selected and
                        // added.
                        if (hit.collider.gameObject.GetComponent<ChooseUnitCell>())
                        {
                            ChooseUnitCell cell = hit.collider.gameObject.GetComponent<ChooseUnitCell>();
                            ChooseUnits.selectedInBarUnit = cell.barIndex;
                            SelectUnit(cell.unit);
                            ChooseUnits.selUnit = cell.unit;
                            ChooseUnits.Instance.RemoveUnitFormBar();
                            Destroy(moveUnitIcon);
                            ChooseUnits.selUnit = moveUnitIcon.GetComponent<ChooseUnitCell>().unit;
                            SelectUnit(ChooseUnits.selUnit);
                            ChooseUnits.Instance.AddUnitToBar(ChooseUnits.selUnit);
                        }
                        else
                        {
                            // Dropping anywhere else that has a collider adds the dragged unit to
                            // the bar. A drop over nothing discards the icon.
                            ChooseUnits.Instance.AddUnitToBar(ChooseUnits.selUnit);
                            Destroy(moveUnitIcon);
                        }
                    }
                    else
                    {
                        Destroy(moveUnitIcon);
                    }
                    // MoveIcon disabled these colliders when the icon was created, so they are
                    // turned back on for every release that had an icon.
                    for (int ck = 0; ck < ChooseUnits.Instance.Colliders.Count; ck++)
                    {
                        ChooseUnits.Instance.Colliders[ck].enabled = true;
                    }
                    noDragIcon = false;
                }
                startPosition = Vector3.zero;
                m_dragIcon = false;

            }

            // Each frame starts from the saved pose and rotates by the running total, so the spin
            // angle does not build up rounding errors. With rotSpeed 10, the model has turned 30
            // degrees after 3 s.
            if (selectedUnit != null)
            {

                selectedUnit.transform.position = selectedUnitPos;
                selectedUnit.transform.rotation = selectedUnitRot;

                curRotDeg += rotSpeed * Time.deltaTime;
                selectedUnit.transform.RotateAround(unitRotPoint[(int)selectedUnit.unitType], unitRotAxis[(int)selectedUnit.unitType], curRotDeg);
                // Wrapping keeps the angle within a single turn. 365 becomes 5, which gives the
                // same pose.
                if (curRotDeg > 360) curRotDeg -= 360;
            }
        }

        /// <summary>
        /// Returns the first collider's object under the screen point, or null when the ray hits
        /// nothing.
        /// </summary>
        private GameObject getMouseClickObject(Vector3 mousePos)
        {
            Ray ray = Camera.mainCamera.ScreenPointToRay(mousePos);

            GameObject res = null;

            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                res = hit.collider.gameObject;
            }

            return res;
        }

        /// <summary>
        /// Maps a screen point to the display model under it through its PositionInArray slot and
        /// updates the upgrade button for that model. Returns null when nothing, or no display
        /// model, is under the point.
        /// </summary>
        private Unit getMouseClickUnit(Vector3 mousePos)
        {
            if (getMouseClickObject(mousePos) != null)
            {
                // Each call to getMouseClickObject casts a new ray; all three calls use the same
                // mousePos.
                if (getMouseClickObject(mousePos).GetComponent<PositionInArray>() == null) return null;
                int numInPrefabsList = getMouseClickObject(mousePos).GetComponent<PositionInArray>().arrayPosition;

                if (numInPrefabsList != selectedUnitName && secondClickStop == true)
                {
                    selectedUnitName = numInPrefabsList;
                }

                GameObject vehicle = unitVehiclesPrefabs[numInPrefabsList];

                // The upgrade button is shown when the cost is non-zero and affordable, unless the
                // unit was not just added, its type has no units in the library, and the current
                // mission makes fewer than one available. In that case the button is hidden.
                if (panel.unitAdded)
                {
                    if (vehicle != null)
                    {
                        Unit unitBase = vehicle.GetComponent<Unit>();
                        int cost = ((unitBase == null || unitBase.nextUpgradeUnit == null) ? (0) : (unitBase.nextUpgradeCost));
                        panel.upgrade.gameObject.SetActive((cost != 0 && cost <= GameSettings.Instance.Money));
                    }
                }
                else
                {
                    if (vehicle != null)
                    {
                        Unit unitBase = vehicle.GetComponent<Unit>();
                        int ind = unitVehiclesPrefabs.IndexOf(vehicle);
                        if (panel.libraryUnitsCount[ind] != 0)
                        {
                            int cost = ((unitBase == null || unitBase.nextUpgradeUnit == null) ? (0) : (unitBase.nextUpgradeCost));
                            panel.upgrade.gameObject.SetActive((cost != 0 && cost <= GameSettings.Instance.Money));
                        }
                        else
                        {
                            if (MissionsInfo.CurMission.awailable[ind] < 1)
                            {
                                panel.upgrade.gameObject.SetActive(false);
                            }
                            else
                            {
                                int cost = ((unitBase == null || unitBase.nextUpgradeUnit == null) ? (0) : (unitBase.nextUpgradeCost));
                                panel.upgrade.gameObject.SetActive((cost != 0 && cost <= GameSettings.Instance.Money));
                            }
                        }
                    }
                }
                // unitAdded is cleared so the next click is judged by the library and mission
                // checks.
                panel.unitAdded = false;

                if (vehicle != null)
                    return vehicle.GetComponent<Unit>();
            }
            return null;
        }

        /// <summary>
        /// Only mode 0 exists: a tap on a 3D model selects it, clears the bar selection with index
        /// -1 and opens the double-tap window.
        /// </summary>
        private void updateInputClick(int pMode, Vector3 mousePos)
        {
            switch (pMode)
            {
                case 0: // select in 3D view
                    Unit unit = getMouseClickUnit(mousePos);
                    if (unit != null && clickEnable)
                    {
                        clickEnable = false;
                        SelectUnit(unit);
                        ChooseUnits.Instance.SelectBarUnit(-1, false);
                        StartCoroutine(trapDoubleClicks(doubleClickTimeout));
                    }
                    break;
            }
        }

        /// <summary>
        /// Within `timer` seconds of the first tap, a new touch on the same model adds it to the
        /// bar. After that second tap it waits one more timeout before allowing slot updates again,
        /// and it reopens clicks when the window ends.
        /// </summary>
        private System.Collections.IEnumerator trapDoubleClicks(float timer)
        {
            secondClickStop = false;
            float endTime = Time.time + timer;
            Unit firstClickUnit = SelectedUnit;
            while (Time.time < endTime)
            {
                if (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began)
                {
                    // Compares against the unit selected by the first tap, so a second tap on a
                    // different model adds nothing.
                    if (firstClickUnit == getMouseClickUnit(Input.touches[0].position)) ChooseUnits.Instance.TryToAddUnitToBar(SelectedUnit, -1);
                    yield return new WaitForSeconds(doubleClickTimeout);
                    secondClickStop = true;
                }
                else
                    yield return 0;
            }
            clickEnable = true;
            secondClickStop = true;
            yield return 0;
        }

        /// <summary>
        /// A single touch that ends counts as a tap. Mouse clicks do not reach updateInputClick
        /// through this path.
        /// </summary>
        private void updateControls()
        {
            if (Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Ended)
            {
                updateInputClick(0, Input.touches[0].position);
            }
        }

        private void RotateBGSelection()
        {

            SelectedUnitBG.transform.Rotate(new Vector3(0, 1, 0), Time.deltaTime * BGRotationSpeed);
        }

        /// <summary>
        /// Starts a drag once the press has lasted 0.1 s. A pressed bar cell is lifted and
        /// enlarged. A pressed 3D model is selected and, if it can be added, a new icon is spawned
        /// for it.
        /// </summary>
        private void MoveIcon()
        {
            if (moveCell == null)
            {
                Ray ray = Camera.mainCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    // cellFirst is only set by a mouse-down on a cell, so this branch never starts
                    // a cell drag from a press on a 3D model.
                    if (hit.collider.gameObject.GetComponent<ChooseUnitCell>() && !noDragIcon && cellFirst != null)
                    {
                        Debug.Log("Start to move icon");
                        moveCell = cellFirst;
                        cellFirst = null;
                        moveCell.collider.enabled = false;
                        // Moving the cell 5 units closer in z and disabling its collider keeps it
                        // in front of, and out of the raycasts for, the cells beneath it.
                        moveCell.transform.position = new Vector3(moveCell.transform.position.x, moveCell.transform.position.y, moveCell.transform.position.z - 5f);
                        moveCell.transform.localScale = newScale;
                        noDragIcon = true;
                    }
                    if (hit.collider.gameObject.GetComponent<PositionInArray>() && !noDragIcon)
                    {
                        ChooseUnits.selUnit = unitVehiclesPrefabs[hit.collider.gameObject.GetComponent<PositionInArray>().arrayPosition].GetComponent<Unit>();
                        SelectUnit(ChooseUnits.selUnit);
                        // With no selection, the Airplane entry is checked. A zero library count
                        // for the type hides the add button, and free bar slots show it.
                        if (ChooseUnits.Instance.libraryUnitsCount[(Instance.SelectedUnit == null) ? (int)UnitClassType.Airplane : (int)SelectedUnit.unitType] == 0)
                        {
                            ChooseUnits.Instance.addB.gameObject.SetActive(false);
                        }
                        else if (ChooseUnits.Instance.IsFreeSlots()) ChooseUnits.Instance.addB.gameObject.SetActive(true);
                        if (ChooseUnits.Instance.addB.gameObject.activeSelf)
                        {
                            for (int ck = 0; ck < ChooseUnits.Instance.Colliders.Count; ck++)
                            {
                                ChooseUnits.Instance.Colliders[ck].enabled = false;
                            }
                            // The icon is only created while the add button is visible. Otherwise
                            // noDragIcon stays false and the next frame of the hold tries again.
                            Vector3 newPos = new Vector3(Camera.mainCamera.ScreenToWorldPoint(Input.mousePosition).x, Camera.mainCamera.ScreenToWorldPoint(Input.mousePosition).y, 50);
                            GameObject icon = Instantiate(ChooseUnits.Instance.unitIconP, newPos, Quaternion.identity) as GameObject;
                            icon.GetComponent<ChooseUnitCell>().unit = ChooseUnits.selUnit;
                            // Changing transform.parent keeps the world transform, so the scale
                            // set under menu carries over in world terms when the icon moves under
                            // the ChooseUnits object.
                            icon.gameObject.transform.parent = ChooseUnits.Instance.menu.transform;
                            icon.gameObject.transform.localScale = newScale;
                            icon.gameObject.transform.parent = ChooseUnits.Instance.gameObject.transform;

                            UITexture texture = icon.GetComponent<UITexture>();
                            // A material copy lets this icon take its own texture without changing
                            // other icons that share the material.
                            texture.material = new Material(texture.material);
                            texture.mainTexture = PrefabsLibrary.Instance.GetUnitBG(ChooseUnits.selUnit.unitType);

                            moveUnitIcon = icon;
                            moveUnitIcon.collider.enabled = false;
                            noDragIcon = true;
                        }
                        else noDragIcon = false;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the dragged cell's unit from its bar slot: the slot's unit is selected, marked
        /// through OnUnitClick, and then removed by ChooseUnits.
        /// </summary>
        private void DeleteIcon()
        {
            Debug.Log("Remove");
            ChooseUnitCell CUnit = moveCell.GetComponent<ChooseUnitCell>();
            SelectUnit(chooseUnits.selectedUnits[CUnit.barIndex]);
            OnUnitClick(ChooseUnits.selUnit, CUnit.barIndex);
            ChooseUnits.selUnit = chooseUnits.selectedUnits[CUnit.barIndex];
            ChooseUnits.Instance.RemoveUnitFormBar();
        }

        /// <summary>
        /// Returns the dragged cell to its resting size, its press position and its raycast
        /// collider.
        /// </summary>
        private void TurnBack()
        {
            Debug.Log("Turn back ");
            moveCell.transform.localScale = new Vector3(84, 84, 1);
            moveCell.transform.position = startPosition;
            moveCell.collider.enabled = true;
        }

        /// <summary>
        /// Started and stopped by name so Update can cancel it on release. The 0.1 s delay
        /// separates a tap from the start of a drag.
        /// </summary>
        private System.Collections.IEnumerator Tap()
        {
            yield return new WaitForSeconds(0.1f);
            m_dragIcon = true;
        }
    }
}
