/*
 * Builds and maintains the per-unit icon strip in the NGUI interface. AddUnit spawns an icon for
 * each unit and keeps its UnitView in a list. UpdateAmmo, UpdateHealth and UnitIsLocked keep each
 * icon in step with its unit. Selection is marked by moving the single ActiveIcon onto a unit's
 * background, and its x,y position is later compared to tell which icon is marked. Clicks go
 * through OnClick to InputManager. Awake must run before AddUnit, because it creates the list.
 */
using System.Collections.Generic;
using melritec.unity.NGUI.Internal;
using melritec.unity.NGUI.Use;
using UnityEngine;
using melritec.unity.NGUI.UI;

namespace melritec.unity.cosmo
{
    public class UIController : MonoBehaviour
    {
        public static UIController Instance;

        public GameObject UnitPrefab;
        public List<Vector3> UnitsPosition; 

        public GameObject BulletPrefab;
        public float BulletOffsetX;

        public GameObject ActiveIcon;

        public GameObject CellPrefab;
        public Vector3 CellLocalPos;

        public Unit selectedUnit;

        private List<UnitView> Units;

        /// <summary>
        /// Gives ActiveIcon its own material copy so changes to it leave the shared material
        /// untouched, and starts it hidden.
        /// </summary>
        private void Awake()
        {
            if (ActiveIcon != null)
            {
                var texture_ = ActiveIcon.GetComponent<UITexture>();
                texture_.material = new Material(texture_.material);                
                ActiveIcon.gameObject.SetActive(false);
            }
            Instance = this;
            Units = new List<UnitView>(5);
        }

        /// <summary>
        /// Indexes at or beyond UnitsPosition.Count are ignored and create no icon. The icon is
        /// parented to this object's parent, and a cell is attached to every icon except the one at
        /// index 0. The background gets a per-icon material copy so each unit type's texture stays
        /// separate. Ammo and health are drawn last, once the view is registered in Units.
        /// </summary>
        public void AddUnit(Unit unit, int unitIndex)
        {
            if (unitIndex >= UnitsPosition.Count)
            {
                return;
            }
            var unit_ = NGUITools.AddChild(transform.parent.gameObject, UnitPrefab);
          
            if (unitIndex > 0)
            {
                var cell_ = Instantiate(CellPrefab, unit_.transform.position, Quaternion.identity) as GameObject;
                cell_.transform.parent = unit_.transform;
                cell_.transform.localPosition = new Vector3(CellLocalPos.x, CellLocalPos.y, CellLocalPos.z);
            }
            unit_.transform.localPosition = UnitsPosition[unitIndex];
            var unitView_ = unit_.GetComponent<UnitView>();
            unitView_.GUIUnitObj = unit_;
            unitView_.UnitObj = unit;
            unitView_.isDeath = false;
            unitView_.healthBarInitPos = unitView_.BlueHealtBar.transform.localPosition;
            var bg_ = unitView_.BG.GetComponent<UITexture>();
            bg_.material = new Material(bg_.material);
            bg_.material.mainTexture = PrefabsLibrary.Instance.GetUnitBG(unit.unitType);
            unitView_.BulletCountText.gameObject.SetActive(false);

            var button_ = unit_.gameObject.GetComponent<UIButtonClick>();
            button_.param = unitIndex;
            button_.OnMouseUpClick += OnClick;

            Units.Add(unitView_);
            UpdateAmmo(unit);
            UpdateHealth(unit);
        }

        /// <summary>
        /// Reads the first unit of the first faction directly, so both lists must be non-empty.
        /// </summary>
        public bool IsCaptanDead()
        {
            return SceneManager.Instance.factions[0].Units[0].IsDead;
        }

        /// <summary>
        /// Only the first unit that is alive and not locked is considered. If the marker already
        /// sits on its icon, nothing happens; otherwise it is selected and the camera moves to it.
        /// </summary>
        public void SelectFirstUnit()
        {
            for (int i = 0; i < Units.Count; i++)
            {
                if (!Units[i].UnitObj.IsDead && !Units[i].UnitObj.LockUnit)
                {
                    if ((Vector2)ActiveIcon.transform.position == (Vector2)Units[i].BG.transform.position)
                    {
                        return;
                    }
                    InputManager.Instance.SelectUnit(Units[i].UnitObj,true);
                    Units[i].UnitObj.MoveCameraToUnit();
                    return;
                }
            }
        }

        /// <summary>
        /// Clicking the already-marked unit opens its info screen, but only when
        /// CheckMissionStatus(null) returns true. Any other unit just gets the marker moved onto
        /// its background, keeping the marker's own z.
        /// </summary>
        public void SelectUnit(Unit unit)
        {
            if (ActiveIcon == null)
            {
                return;
            }
            for (int i = 0; i < Units.Count; i++)
            {
                if (unit == Units[i].UnitObj)
                {
                    if (!ActiveIcon.gameObject.activeSelf)
                    {
                        ActiveIcon.gameObject.SetActive(true);
                    }
                    if ((Vector2)ActiveIcon.transform.position == (Vector2)Units[i].BG.transform.position)
                    {
                        if (!Mission.Instance.CheckMissionStatus(null))
                        {
                            return;
                        }
                        InputManager.Instance.ShowInfoScreen(unit);
                    }
                    else
                    {
                        ActiveIcon.transform.position = new Vector3(Units[i].BG.transform.position.x, Units[i].BG.transform.position.y, ActiveIcon.transform.position.z);
                    }
                }
            }
        }

        /// <summary>
        /// Resets x,y to the origin so later position comparisons stop matching the icon that was
        /// deselected.
        /// </summary>
        public void UnSelectUnit()
        {
            ActiveIcon.gameObject.SetActive(false);
            ActiveIcon.transform.position = new Vector3(0, 0, ActiveIcon.transform.position.z);
        }

        /// <summary>
        /// The first bullet is placed at the world position of the last child whose name contains
        /// "_", or at the origin if no child matches. Each later bullet sits BulletOffsetX to the
        /// right of the previous one.
        /// </summary>
        private void IncreaseBullet(int unitIndex)
        {
            var lastBulletPosition = Vector3.zero;
            if (Units[unitIndex].Bullets.Count == 0)
            {
                for (int i = 0; i < Units[unitIndex].GUIUnitObj.transform.childCount; i++)
                {
                    if (Units[unitIndex].GUIUnitObj.transform.GetChild(i).name.Contains("_"))
                    {
                        lastBulletPosition = Units[unitIndex].GUIUnitObj.transform.GetChild(i).position;
                    }
                }
            }
            else
            {
                lastBulletPosition = Units[unitIndex].Bullets[Units[unitIndex].Bullets.Count - 1].transform.position;
                lastBulletPosition.x += BulletOffsetX;
            }
            var obj = Instantiate(BulletPrefab, lastBulletPosition, BulletPrefab.transform.rotation) as GameObject;
            obj.transform.parent = Units[unitIndex].GUIUnitObj.transform;
            Units[unitIndex].Bullets.Add(obj);            
        }

        /// <summary>
        /// Removes the newest bullet; an empty list is left as is.
        /// </summary>
        private void DecreaseBullet(int unitIndex)
        {
            if (Units[unitIndex].Bullets.Count == 0)
            {
                return;
            }
            Destroy(Units[unitIndex].Bullets[Units[unitIndex].Bullets.Count - 1]);
            Units[unitIndex].Bullets.RemoveAt(Units[unitIndex].Bullets.Count - 1);
        }
        
        /// <summary>
        /// Above 5 rounds, a single bullet icon plus a text label is shown: 8 rounds gives one
        /// bullet and "x8". At 5 or fewer, one bullet is drawn per round: going from 1 to 3 rounds
        /// adds two bullets.
        /// </summary>
        public void UpdateAmmo(Unit unit)
        {
            if (BulletPrefab == null)
            {
                return;
            }
            for (int i = 0; i < Units.Count; i++)
            {
                if (unit == Units[i].UnitObj)
                {
                    if (unit.CurAmmo > 5)
                    {
                        if (Units[i].Bullets.Count == 0)
                        {
                            IncreaseBullet(i);
                        }
                        while (Units[i].Bullets.Count > 1)
                        {
                            DecreaseBullet(i);
                        }
                        if (!Units[i].BulletCountText.gameObject.activeSelf)
                        {
                            ShowBulletText(i, true);
                        }
                        Units[i].BulletCountText.text = "x" + unit.CurAmmo;
                    }
                    else
                    {
                        if (Units[i].BulletCountText.gameObject.activeSelf)
                        {
                            ShowBulletText(i, false);
                        }
                        while (unit.CurAmmo > Units[i].Bullets.Count)
                        {
                            IncreaseBullet(i);
                        }
                        while (unit.CurAmmo < Units[i].Bullets.Count)
                        {
                            DecreaseBullet(i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Has no effect unless the scene has a hostage. A locked unit is greyed out, its click
        /// collider on the background's parent is disabled, and it is deselected if marked.
        /// </summary>
        public void UnitIsLocked(UnitView lastIcon, BaseUnit unit)
        {
            if (SceneManager.Instance.hasHostage)
            {
                if (unit.LockUnit)
                {
                    lastIcon.BG.GetComponent<UITexture>().color = Color.gray;
                    lastIcon.BG.transform.parent.collider.enabled = false;
                    if ((Vector2)ActiveIcon.transform.position == (Vector2)lastIcon.BG.transform.position)
                    {
                        UnSelectUnit();
                    }
                }
                else
                {
                    lastIcon.BG.GetComponent<UITexture>().color = new Color(1, 1, 1, 1);
                    lastIcon.BG.transform.parent.collider.enabled = true;
                }                
            }                   
        }

        /// <summary>
        /// Throws when no icon has been added yet.
        /// </summary>
        public UnitView GetLastIcon()
        {
            return Units[Units.Count - 1];
        }

        public void UpdateHealth(Unit unit)
        {
            for (int i = 0; i < Units.Count; i++)
            {
                if (unit == Units[i].UnitObj)
                {
                    // isDeath ensures the grey-out and deselection happen only once per death.
                    if (unit.IsDead && !Units[i].isDeath)
                    {
                        Units[i].isDeath = true;
                        Units[i].BG.GetComponent<UITexture>().color = Color.grey;
                        if ((Vector2)ActiveIcon.transform.position == (Vector2)Units[i].BG.transform.position)
                        {
                            UnSelectUnit();
                        }
                    }

                    // Health rose past what the stored value shows, so the bar is reset to its
                    // start and to 0.5817597 before moving down.
                    if (unit.CurHealth > (Units[i].health / 0.5817597f) * unit.health)
                    {
                        Units[i].BlueHealtBar.transform.localPosition = Units[i].healthBarInitPos;
                        Units[i].health = 0.5817597f;
                    }
                    // Moves the bar by the gap between target and stored value. For example,
                    // health 50/100 from a stored 0.5817597 gives diff -0.29088, which lowers the
                    // bar and stores 0.29088.
                    var diff = 0.5817597f * ((float)unit.CurHealth / unit.health) - Units[i].health;
                    Units[i].BlueHealtBar.transform.position += new Vector3(0, diff, 0);
                    Units[i].health += diff;
                    // Truncates the percentage: 2 of 3 shows "66".
                    Units[i].healtBarText.text = ((int)((float)unit.CurHealth / unit.health * 100)).ToString();
                }
            }            
        }

        /// <summary>
        /// Hiding also clears the text.
        /// </summary>
        private void ShowBulletText(int unitIndex, bool isShow)
        {
            if (isShow)
            {
                Units[unitIndex].BulletCountText.gameObject.SetActive(true);
            } 
            else
            {
                Units[unitIndex].BulletCountText.text = "";
                Units[unitIndex].BulletCountText.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Ignored while moving input is disabled, the unit view is marked dead, or the tutorial
        /// blocks other points. The camera only moves if the unit is off screen.
        /// </summary>
        private void OnClick()
        {
            if (InputManager.Instance.EnableMovingInput && !Units[UIButtonClick.difficultyLevel].isDeath)
            {
                if (Tutorial.Instance != null && Tutorial.Instance.BlockingOtherPoint)
                {
                    return;
                }
                var obj = Units[UIButtonClick.difficultyLevel].UnitObj;
                if (!obj.UnitOnCamera())
                {
                    obj.MoveCameraToUnit();
                }
                InputManager.Instance.SelectUnit(obj,true);
                selectedUnit = obj;
            }
        }
    }
}
