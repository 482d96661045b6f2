/*
 * Runs the pre-mission unit selection screen. It copies the current mission's per-type
 * availability counts and lays out one row of bar slots: a captain slot, then ordinary slots, then
 * closed placeholders up to five. The player moves the unit selected in Vehicles3D into the first
 * free slot, or takes a slot's unit back out. Adding lowers that type's count and removing raises
 * it, and the count labels and the Add, Remove, Upgrade and Play buttons are kept in step. The
 * slot lists unitsInBar, emptyUnits, selectedUnits and cells share one slot index, and Awake must
 * size them before Start lays the slots out. Play passes the chosen unit types to SceneManager and
 * loads the mission scene, while Back returns to mission selection.
 */
using System.Collections.Generic;
using UnityEngine;
using melritec.unity.NGUI.UI;
using melritec.unity.NGUI.Use;
using melritec.unity.cosmo.chooseUnitsScene;
using melritec.unity.cosmo.achivements;

namespace melritec.unity.cosmo.chooseUnitsScene {

    public class ChooseUnits : MonoBehaviour {

        /// <summary>
        /// Set in Awake and cleared in OnPlay, together with Vehicles3D.Instance, before the
        /// mission scene loads.
        /// </summary>
        public static ChooseUnits Instance;

        public Vehicles3D vehicles3D;
        public UIButtonClick back;
        public UIButtonClick addB;
        public UIButtonClick removeB;
        public UIButtonClick play;
        public UIButtonClick upgrade;
        public UITexture emptyPlace;
        public UITexture emptyPlaceCaptain;
        public UITexture closedPlace;

        public UILabel moneyForUpgrade;
        public UILabel money;
        public UISprite ChooseUnitsTitle;
        public UISprite Vehicles;

        public UITexture removeNonActive;
        public UITexture upgradeNonActive;
        public UITexture addNonActive;
        public UITexture playNonActive;

        public GameObject PlayNotActive;
    	
    	public  GameObject             unitPrefab;
        public  GameObject             settingsPrefab;
        public  GameObject             prefabsLibraryPrefab;
        public  GameObject             AchivePrefab;
        public 	GameObject 				unit;
        public  GameObject             menu;
    	public	GameObject				unitIconP;
        /// <summary>
        /// One highlight frame per slot. SelectBarUnit loops over indices 0 to 4 directly, so this
        /// array needs at least five entries.
        /// </summary>
        public  GameObject[]            selectionRam;
        [HideInInspector] 
        public  static int              selectionRamIndex;

        /// <summary>
        /// Indexed by unit type, in parallel with libraryUnitsCount. Start reads one label for each
        /// library entry.
        /// </summary>
        public UILabel[]                unitsCountText;

        /// <summary>
        /// Sized to the mission's slot count in Awake. updateInputClick scans it for the first
        /// non-null entry.
        /// </summary>
        public UnitsViewerUnit[]        units;
        /// <summary>
        /// Occupied flag per slot. It is parallel to emptyUnits (the icon placed in the slot, or
        /// null), selectedUnits (the chosen Unit, or null) and cells (the placeholder object).
        /// </summary>
        public List<bool>               unitsInBar;
        public List<Vector3>            emptyUnitsPos;
        public List<GameObject>         emptyUnits;
        public List<Unit>               selectedUnits;
        /// <summary>
        /// Indexed by unit type. Start hides the collider of any type that has none left.
        /// </summary>
        public List<BoxCollider>        Colliders;

        /// <summary>
        /// The unit last placed by AddUnitToBar. RemoveUnitFormBar returns one unit of this type to
        /// the library count.
        /// </summary>
        public static Unit              selUnit = null;
        /// <summary>
        /// The slot RemoveUnitFormBar empties. A negative value makes removal do nothing.
        /// </summary>
        public static int               selectedInBarUnit;
        public bool                     unitAdded = false;
        public GameObject               parent;

    	public Camera					cam;
    	public GameObject				testAchivement;
    	
        public static float             GUIscaleCoeff = 1.0f;
        /// <summary>
        /// Total slots drawn. Slots from unitsCount up to this limit are shown as closed
        /// placeholders.
        /// </summary>
        private int                     maxUnitsCount = 5;
        public List<GameObject>         cells;
        /// <summary>
        /// Remaining count per unit type. It is a copy, so changes here leave the mission's own
        /// awailable array untouched.
        /// </summary>
        public int[]                    libraryUnitsCount;

        Vehicles3D                      vehicles;
        private int                     unitsCount;
        private GameObject              unitIcon;
    	private float 					aspectRatio;
        private int                     selectedBarUnit;

    	UITexture cell;
        private UITexture texture;
    	/// <summary>
    	/// Counts Back presses so that the scene load is requested only once.
    	/// </summary>
    	int touchC = 0;

        private void Awake() {
            Instance = this;
            // Removes the mission-select scene's root object if that scene's instance is still
            // around.
            if (SelectMission_Demo.Instance != null) {
                Destroy(SelectMission_Demo.Instance.parent);
            }
            Utils.InitLog();        
            
            // Creates the shared settings, prefab-library and achievement objects through
            // Utils.createSingleton under these names.
            Utils.createSingleton("GameSettingsGO", settingsPrefab);
            Utils.createSingleton("PrefabsLibraryGO", prefabsLibraryPrefab);
            Utils.createSingleton("AchivePrefab", AchivePrefab);

            libraryUnitsCount = new int[MissionsInfo.CurMission.awailable.Length];
            MissionsInfo.CurMission.awailable.CopyTo(libraryUnitsCount,0);
            unitsCount = MissionsInfo.CurMission.unitsCount;
            units = new UnitsViewerUnit[unitsCount];
            
            emptyUnitsPos = new List<Vector3>();
            cells = new List<GameObject>();

            // Each slot list is pre-filled with one entry per open slot, so later code can assign
            // by slot index without calling Add.
            unitsInBar = new List<bool>();
            for (var i = 0; i < unitsCount; i++) {
                unitsInBar.Add(false);
            }


            emptyUnits = new List<GameObject>();
            for (var i = 0; i < unitsCount; i++) {
                emptyUnits.Add(null);
            }

            selectedUnits = new List<Unit>();
            for (var i = 0; i < unitsCount; i++) {
                selectedUnits.Add(null);
            }
    	}

        void Start() {
            // Each texture gets its own Material copy before its localized texture is set, so the
            // change does not spread to other elements that share the original material.
            removeNonActive.material = new Material (removeNonActive.material);
            removeNonActive.mainTexture = LocalizationManager.GetTexture ("Button - Remove (non-active)");
            upgradeNonActive.material = new Material (upgradeNonActive.material);
            upgradeNonActive.mainTexture = LocalizationManager.GetTexture ("Button - Upgrade (non-active)");
            addNonActive.material = new Material (addNonActive.material);
            addNonActive.mainTexture = LocalizationManager.GetTexture ("Button - ADD_non_active");
            playNonActive.material = new Material (playNonActive.material);
            playNonActive.mainTexture = LocalizationManager.GetTexture ("Button - Play_non_active");

            LocalizationManager.GetSprite (ChooseUnitsTitle, "Title - Choose Units_");
            LocalizationManager.GetSprite (Vehicles, "Vehicles_");

            UITexture t_play = play.GetComponent<UITexture> ();
            t_play.material = new Material (t_play.material);
            t_play.mainTexture = LocalizationManager.GetTexture ("Button - Play");
            UITexture t_back = back.GetComponent<UITexture> ();
            t_back.material = new Material (t_back.material);
            t_back.mainTexture = LocalizationManager.GetTexture ("Button - Back");
            UITexture t_removeB = removeB.GetComponent<UITexture> ();
            t_removeB.material = new Material (t_removeB.material);
            t_removeB.mainTexture = LocalizationManager.GetTexture ("Button - Remove (active)");
            UITexture t_upgrade = upgrade.GetComponent<UITexture> ();
            t_upgrade.material = new Material (t_upgrade.material);
            t_upgrade.mainTexture = LocalizationManager.GetTexture ("Button - Upgrade (active)");
            UITexture t_addB = addB.GetComponent<UITexture> ();
            t_addB.material = new Material (t_addB.material);
            t_addB.mainTexture = LocalizationManager.GetTexture ("Button - ADD");

            addB.GetComponent<UIButtonClick>().AddCallback(OnAdd);
            removeB.GetComponent<UIButtonClick>().AddCallback(OnRemove);
            upgrade.GetComponent<UIButtonClick>().AddCallback(OnUpgrade);
            play.AddCallback(OnPlay);
            back.AddCallback(OnBack);

            // Play, Remove and Upgrade start hidden. Add and select actions reveal them later.
            play.gameObject.SetActive(false);
            removeB.gameObject.SetActive(false);
            upgrade.gameObject.SetActive(false);
            money.text = "" + GameSettings.Instance.Money;
            vehicles = vehicles3D.GetComponent<Vehicles3D>();

            // Slots sit in one row, 86 units apart, starting at x=-505. For example, slot 2 lands
            // at -505+172=-333, and closed slots continue the same spacing up to index 4 at
            // x=-161.
            Vector3 firstPlace = new Vector3(-505, 180, -135);
            Vector3 scale = new Vector3(83, 83, 1);
            float deltaPlace = 86;

            for(int i = 0; i < unitsCount; i++) {
                // Slot 0 always uses the captain placeholder.
                if (i == 0) {
                    cell = Instantiate (emptyPlaceCaptain) as UITexture;
                } else {
                    cell = Instantiate (emptyPlace) as UITexture;
    			}

                cell.transform.parent 		= menu.gameObject.transform;
    			cell.transform.localScale 	= scale;
    			cell.transform.localPosition 	= new Vector3(firstPlace.x + deltaPlace * i, firstPlace.y, firstPlace.z);

                // The stored position lets AddUnitToBar place icons exactly over the placeholder.
                emptyUnitsPos.Add(cell.transform.localPosition);
                cells.Add(cell.gameObject);
            }

    		for(int i = unitsCount; i < maxUnitsCount; i++) {
    		    UITexture closedPl = Instantiate(closedPlace) as UITexture;
    			closedPl.transform.parent 		= menu.gameObject.transform;
    			closedPl.transform.localScale 	= scale;
    			closedPl.transform.localPosition= new Vector3(firstPlace.x + deltaPlace*i, firstPlace.y, firstPlace.z);
    		}

            // For each unit type, the remaining count is shown. A type with none left loses its
            // label and collider and is greyed with a shader. Otherwise its Blinking effect is
            // replaced by a self-illuminated shader, and both branches destroy the Blinking
            // component.
            for(int i = 0; i < libraryUnitsCount.Length; i++) {
                UILabel curText = unitsCountText[i];
                curText.text = libraryUnitsCount[i].ToString();

                Blinking blinkScript = vehicles3D.unitVehiclesPrefabs[i].transform.GetComponentInChildren<Blinking>();

                if (curText.text == "0") {
                    curText.gameObject.SetActive(false);
                    Colliders[i].gameObject.SetActive(false);
                    if(blinkScript != null) {
                        blinkScript.renderer.material.shader = Shader.Find ("Effect/Grayscale");
                        Destroy(blinkScript);
    				}
                } else if (blinkScript != null) {
                    blinkScript.renderer.material.shader = Shader.Find ("Self-Illumin/Diffuse");
                    Destroy(blinkScript);
                }
                // A zero count is drawn red, and any other count white.
                if (libraryUnitsCount [i] == 0) {
                    curText.material.color = Color.red;
                } else {
                    curText.material.color = Color.white;
                }
            }
        }

        /// <summary>
        /// Adds only while the Add button is visible, so a caller gets the same conditions as a
        /// press on Add.
        /// </summary>
        public void TryToAddUnitToBar(Unit unit, int index) {
            if(addB.gameObject.activeSelf) {
                AddUnitToBar(unit, index);
            }
        }

        public bool AddUnitToBar(Unit unit) {
            return AddUnitToBar(unit, 0);
        }

        /// <summary>
        /// Fills the first slot whose flag is false, using the unit currently selected in
        /// Vehicles3D for the icon and the unit argument's type for the count. If no slot is free
        /// nothing changes, and the result is true either way.
        /// </summary>
        public bool AddUnitToBar(Unit unit, int index) {
            for(var i = 0; i < unitsCount; i++) {
                if (!unitsInBar[i]) {
                    selUnit = Vehicles3D.Instance.SelectedUnit;
                    GameObject icon = Instantiate(unitIconP, emptyUnitsPos[i], Quaternion.identity) as GameObject;
                    UITexture tex   = icon.GetComponent<UITexture>();
                    // Each icon gets its own material instance so that every slot can show a
                    // different unit background.
                    tex.material = new Material(Instantiate(unitIconP.GetComponent<UITexture>().material) as Material);
                    tex.material.mainTexture = PrefabsLibrary.Instance.GetUnitBG(selUnit.unitType);
                    icon.GetComponent<ChooseUnitCell>().barIndex = i;
                    icon.GetComponent<ChooseUnitCell>().unit = selUnit;
                    icon.transform.parent = menu.transform;
                    icon.transform.localScale = new Vector3(84, 84, 1);
                    Vector3 pos = emptyUnitsPos[i];
                    // Placed at the placeholder's x and y, offset 25 units in z.
                    icon.transform.localPosition = new Vector3(pos.x,  pos.y, pos.z - 25);
                    unitsInBar[i] = true;
                    emptyUnits[i] = icon;
                    selectedUnits[i] = selUnit;

                    vehicles.OnUnitClick(selUnit, i);
                    // When this fills the last free slot, Add is hidden, Play is shown and the
                    // inactive Play graphic is hidden.
                    if(!IsFreeSlots()) {
                        addB.gameObject.SetActive(false);
                        play.gameObject.SetActive(true);
                        PlayNotActive.gameObject.SetActive(false);
                    }

                    // For example, a type with 2 left drops to 1, and at 0 its label turns red.
                    libraryUnitsCount[(int)unit.unitType]--;
                    UILabel unitColText = unitsCountText[(int)unit.unitType];
                    if (libraryUnitsCount[(int)unit.unitType] == 0) {
                        unitColText.material.color = Color.red;
                    }
                    unitColText.text = libraryUnitsCount[(int)unit.unitType].ToString();

                    // A null unit or a missing next upgrade gives cost 0, which hides Upgrade. A
                    // cost above the player's money also hides it.
                    int nextUnitUpgradeCost = (unit == null || unit.nextUpgradeUnit == null) ? 0 : unit.nextUpgradeCost;
                    upgrade.gameObject.SetActive(nextUnitUpgradeCost == 0 || nextUnitUpgradeCost > GameSettings.Instance.Money ? false : true);
                    removeB.gameObject.SetActive(true);
                    addB.gameObject.SetActive(false);
    				unitAdded = true;
                    // The placeholder's collider stays off while the slot is occupied, and
                    // RemoveUnitFormBar turns it back on.
                    cells[i].collider.enabled = false;
                    break;
                }
            }
            return true;
        }

        /// <summary>
        /// Empties the slot in selectedInBarUnit and puts one unit of selUnit's type back into the
        /// library count. It then restores the buttons to the free-slot state: Add and the inactive
        /// Play graphic shown, Play, Remove and Upgrade hidden. Finally it clears the highlight and
        /// resets Vehicles3D.selectedUnitName to 0.
        /// </summary>
        public bool RemoveUnitFormBar() {
            if (selectedInBarUnit < 0) {
                return false;
            }
            Destroy(emptyUnits[selectedInBarUnit]);
            unitsInBar[selectedInBarUnit]   	 = false;
    		selectedUnits[selectedInBarUnit] 	 = null;
            cells[selectedInBarUnit].collider.enabled = true;
            libraryUnitsCount[(int)selUnit.unitType] += 1;
            UILabel unitColText = unitsCountText[(int)selUnit.unitType];
            // After a unit is returned the count is at least 1, so the label goes back to white.
            unitColText.material.color = Color.white;
            unitColText.text = libraryUnitsCount[(int)selUnit.unitType].ToString();
            addB.gameObject.SetActive(true);
            play.gameObject.SetActive(false);
    		PlayNotActive.gameObject.SetActive(true);
            removeB.gameObject.SetActive(false);
            upgrade.gameObject.SetActive(false);
            SelectBarUnit(-1, true);
            Vehicles3D.selectedUnitName = 0;
            return true;
        }

        /// <summary>
        /// With state true and a non-negative index, this highlights that slot's frame and shows
        /// Remove instead of Add. In every other case it clears all frames and hides Remove. After
        /// that, Add is hidden if the type selected in Vehicles3D has none left, or shown if a slot
        /// is free.
        /// </summary>
        public void SelectBarUnit(int barIndex, bool state) {
            if (state && barIndex >= 0) {
                for (int i = 0; i < 5; i++) {
                    selectionRam[i].gameObject.SetActive(false);
                }
                selectionRam[barIndex].gameObject.SetActive(true);
                selectionRamIndex = barIndex;
                removeB.gameObject.SetActive(true);
                addB.gameObject.SetActive(false);
            } else {
                for(int i = 0; i < 5; i++) {
                    selectionRam[i].gameObject.SetActive(false);
                }
                removeB.gameObject.SetActive(false);
                selectionRamIndex = -1;
            }
            // The (-1, true) call, used by RemoveUnitFormBar, also makes Vehicles3D run its
            // argument-less SelectUnit.
            if (state && barIndex == -1) {
                Vehicles3D.Instance.SelectUnit();
            }
            // Airplane's count is checked when Vehicles3D has no selected unit.
            if(libraryUnitsCount[(int)(Vehicles3D.Instance.SelectedUnit == null? UnitClassType.Airplane : Vehicles3D.Instance.SelectedUnit.unitType)] == 0) {
                addB.gameObject.SetActive(false);
                return;
            }
            if(IsFreeSlots()) {
                addB.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Updates the cost and money labels and shows Upgrade only for a positive cost within the
        /// player's money. For example, a cost of 300 with 250 money keeps it hidden. A null unit
        /// gives cost 0, and the short-circuit skips the unit.nextUpgradeCost read.
        /// </summary>
        public void CheckUnitUpgrade (Unit unit) {
            int nextUnitUpgradeCost = (unit == null || unit.nextUpgradeUnit == null) ? 0 : unit.nextUpgradeCost;
            moneyForUpgrade.text = nextUnitUpgradeCost.ToString();
            money.text = GameSettings.Instance.Money.ToString();
            upgrade.gameObject.SetActive ((nextUnitUpgradeCost != 0 && 
                                           nextUnitUpgradeCost <= GameSettings.Instance.Money &&
                                           unit.nextUpgradeCost > 0)  ? true : false);
        }

        /// <summary>
        /// Counts occupied flags and returns true while fewer than unitsCount slots are taken. A
        /// mission with zero slots therefore reports none free.
        /// </summary>
        public bool IsFreeSlots() {
            int busy = 0;
            for(var i = 0; i < unitsCount; i++) {
                if (unitsInBar[i]) {
                    busy++;
                }
            }
            return (busy < unitsCount);
        }

        /// <summary>
        /// Only mode 1 (touch began) acts. It highlights the first slot whose units entry is
        /// non-null, selects that unit's type in Vehicles3D, records the selected prefab's index
        /// and hides Add. Modes 0 and 2 do nothing.
        /// </summary>
        void updateInputClick(int pMode, Vector3 mousePos) {
            switch(pMode) {
            case 0:
            case 2:
                break;
            case 1:
                for(var i = 0; i < units.Length; i++) {
                    if(units[i] != null) {
                        SelectBarUnit(i, true);
                        Vehicles3D.Instance.SelectUnit(units[i].unit.unitType);
                        Vehicles3D.selectedUnitName = vehicles.unitVehiclesPrefabs.IndexOf (vehicles.SelectedUnit.gameObject);
                        addB.gameObject.SetActive(false);
                        break;
                    }
                }
                break;
            }
        }

        void updateControls() {
            // Only single-finger input is handled, and each touch phase maps to a mode for
            // updateInputClick.
            if( Input.touchCount == 1 ) {     
                if(Input.touches[0].phase == TouchPhase.Began) {
                    updateInputClick(1, Input.touches[0].position);
                } else if(Input.touches[0].phase == TouchPhase.Ended) {
                    updateInputClick(0, Input.touches[0].position);
                } else if(Input.touches[0].phase == TouchPhase.Moved) {
                    updateInputClick(2, Input.touches[0].position);
                }
            }
        }

        void Update() {
            updateControls();

            // On Android the hardware back key acts like the Back button.
            if (Application.platform == RuntimePlatform.Android && Input.GetKeyUp (KeyCode.Escape)) {
                    OnBack();
            }

            // Pressing S spawns testAchivement as a child of cam at a fixed local position.
            if (Input.GetKeyDown ("s")) {
    			GameObject instance 			= Instantiate (testAchivement) as GameObject;
    			instance.transform.parent 	= cam.transform;
    			instance.transform.localPosition  = new Vector3(550, 1510, 350);
    		}
        }

        void OnBack() {
    		// Sets GameSettings.selectBack and loads SelectMission on the first press only.
    		if(touchC == 0) {
    			touchC++;
    			GameSettings.Instance.selectBack = true;
    			Application.LoadLevel("SelectMission");
    		}
        }

        /// <summary>
        /// Copies each slot's unit type, in slot order, into SceneManager.selfUnitsType, and clears
        /// both scene singletons. It then loads the mission scene through LevelLoader and stops the
        /// music, or falls back to Application.LoadLevel when there is no LevelLoader. AddUnitToBar
        /// shows Play only once no slot is free.
        /// </summary>
        void OnPlay() {
            SceneManager.selfUnitsType = new UnitClassType[units.Length];
            for(var i = 0; i < selectedUnits.Count; i++) {
                SceneManager.selfUnitsType[i] = selectedUnits[i].unitType;
            }

            Vehicles3D.Instance = null;
            Instance = null;
            if (LevelLoader.Instance != null) {
                LevelLoader.Instance.LoadLevel(MissionsInfo.CurMission.sceneName);
                if (Music.Instance != null) {
                    Music.Instance.Stop();
                }
            } else {
                Application.LoadLevel(MissionsInfo.CurMission.sceneName);
            }
        }
        
        /// <summary>
        /// unitAdded, which AddUnitToBar sets, is cleared straight after the add.
        /// </summary>
        void OnAdd() {
            AddUnitToBar(Vehicles3D.Instance.SelectedUnit);
            unitAdded = false;
        }

        void OnRemove() {
            RemoveUnitFormBar();
        }

        /// <summary>
        /// The cost is read before Vehicles3D.OnUpgrade swaps the selection, and only then is the
        /// money deducted and the upgrade UI refreshed. Slots holding the same type are pointed at
        /// the new Unit object, and their cells are updated to match.
        /// </summary>
        void OnUpgrade() {
            int upgradeCost = Vehicles3D.Instance.SelectedUnit.nextUpgradeCost;
            Vehicles3D.Instance.OnUpgrade();
            GameSettings.Instance.RemoveMoney(upgradeCost);
            CheckUnitUpgrade (Vehicles3D.Instance.SelectedUnit);
    		for(var i = 0; i < selectedUnits.Count; i++) {
                if (selectedUnits[i] != null && selectedUnits[i].unitType == Vehicles3D.Instance.SelectedUnit.unitType) {
                    selectedUnits[i] = Vehicles3D.Instance.SelectedUnit;
                    emptyUnits[i].GetComponent<ChooseUnitCell>().unit = selectedUnits[i];
                }
    		}

    		// Acts once, at the first occupied slot, then breaks. During that pass, every slot
    		// whose Unit is the current selection has its background texture refreshed.
    		for(var i = 0; i < emptyUnits.Count; i++) {
                if (emptyUnits[i] != null) {
                    for(var j = 0; j < selectedUnits.Count; j++) {
                        if(Vehicles3D.Instance.SelectedUnit == selectedUnits[j]) {
                            texture = emptyUnits[j].GetComponent<UITexture>();
                            texture.mainTexture = PrefabsLibrary.Instance.GetUnitBG(Vehicles3D.Instance.SelectedUnit.unitType);
                        }
                    }
                    break;
                }
    		}

            if(Achivement.Instance != null) {
                Achivement.Instance.firstUpgradeUnit = 1;
            }

            // allUpgradeUnit is flagged while the first allUnitsUpgrade entry is not yet opened.
            if(!Achivement.Instance.allUnitsUpgrade[0].openAchiv) {
                Achivement.Instance.allUpgradeUnit = 1;
            }
        }
    }
}
