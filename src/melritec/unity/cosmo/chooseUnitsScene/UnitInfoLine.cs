/*
 * Draws one row of a unit's stat panel: a name label followed by boxes whose materials show the
 * current level, the level after an upgrade and the unused remainder. Awake places the row for the
 * screen width and stacks every box beside the label. Init, which depends on Awake's positions,
 * moves the row down by its line index, spreads the boxes out and colours them. Upgrade boxes are
 * green when the player's money covers the cost, and grey otherwise.
 */
using UnityEngine;
using melritec.unity.NGUI.UI;
using melritec.unity.NGUI.Use;
using melritec.unity.cosmo.chooseUnitsScene;

namespace melritec.unity.cosmo.chooseUnitsScene {
public class UnitInfoLine : MonoBehaviour {
    
    public UILabel      paramName;
    
    public UITexture[]  paramBox;
    
    public Material     blueBox;
    public Material     nonactiveBox;
    public Material     greenBox;
    public Material     greyBox;

    public static float GUIscaleCoeff = 1.0f;
    
    float       deltaLine;
    int         maxBoxCount;
    Vector3     initTextPos = new Vector3(0, 0, 0);
    Vector3     initBoxPos  = new Vector3(0, 0, 0);
    
    void Awake() {

        if (LocalizationManager.defaultLanguage == LocalizationManager.Languages.russian) {
            paramName.transform.localScale = new Vector3 (8, 8, 1);
        }  else if (LocalizationManager.defaultLanguage == LocalizationManager.Languages.english) {
            paramName.transform.localScale = new Vector3 (8, 8, 1);
        }

        paramName.text = "1";
        // Screens at least 1024 wide use a higher row and 10-unit line spacing, while narrower
        // screens use 11.7.
        if(Screen.width >= 1024) {
            gameObject.transform.position = new Vector3(-130, 146.5f, 0.5f);
            deltaLine = 10f;
        }

        if(Screen.width < 1024) {
            gameObject.transform.position = new Vector3(-120, 170f, 0.5f);
            deltaLine = 11.7f;
        }
        
        initTextPos = paramName.transform.position;
        maxBoxCount = paramBox.Length;
        for(var i = 0; i < maxBoxCount; i++) {
            paramBox[i].transform.position = new Vector3(initTextPos.x + 15, initTextPos.y, initTextPos.z);
        }
        initBoxPos = paramBox[0].transform.position;
    }
    
    /// <summary>
    /// Values are rounded to whole boxes, with any positive value that rounds to zero still showing
    /// one box, and capped at the box count. For example, fValue 2.4 and fUpValue 3.6 with 5 boxes
    /// give value 2 and upValue 4: boxes 0-1 blue, 2-3 green or grey, and 4 inactive.
    /// </summary>
    public void Init(int line, string name, float fValue, float fUpValue, int upgradeCost) {
        float adDelta = 0;
        int value = Mathf.RoundToInt(fValue);
        if (value == 0 && fValue > 0) {
            value = 1;
        }
        if(line > 0) {
            // Rows after the first shift their boxes an extra 0.8 units down.
            adDelta = 2f/2.5f;
        }
        int upValue = Mathf.RoundToInt(fUpValue);
        if(value > maxBoxCount) {
            value = maxBoxCount;
            Log.error("UnitInfoLine.Init wrong value {0} fValue={1}", value, fValue);
        }
        if(upValue > maxBoxCount) {
            upValue = maxBoxCount;
            Log.error("UnitInfoLine.Init wrong upValue {0} fUpValue={1}", upValue, fUpValue);
        }
        
        Vector3 curPos = initTextPos;
        curPos.y -= line*deltaLine;
        paramName.transform.position = curPos;
        paramName.text = name;
        
        curPos = initBoxPos;
        curPos.y -= line*deltaLine+adDelta;
        
        for(int i = 0; i < maxBoxCount; i++) {
            // Boxes are spaced 9 units apart along x.
            curPos.x = initBoxPos.x + i*9;
            paramBox[i].transform.position = curPos;
        }
        
        
        for(int i = 0; i < value; i++) {
            paramBox[i].GetComponent<UITexture>().material = blueBox;
        }
        
        // With no upgrade value, every box from value onward is inactive.
        if(upValue == 0) {
            upValue = value;
        } else {
            for(int i = value; i < upValue; i++) {
                UITexture paramBoxTmp = paramBox[i].GetComponent<UITexture>();
                if(GameSettings.Instance.Money < upgradeCost) {
                    paramBoxTmp.material = greyBox;
                } else {
                    paramBoxTmp.material = greenBox;
                }
            }
            
            // When an upgrade raises the stat but rounding leaves the same box count, the last
            // filled box is recoloured to mark the upgrade.
            if(fUpValue > fValue && value == upValue) {
                UITexture paramBoxTmp = paramBox[upValue-1].GetComponent<UITexture>();
                if(GameSettings.Instance.Money < upgradeCost) {
                    paramBoxTmp.material = greyBox;
                } else {
                    paramBoxTmp.material = greenBox;
                }
            }
        }
        
        for(int i = upValue; i < maxBoxCount; i++) {
            paramBox[i].GetComponent<UITexture>().material = nonactiveBox;
        }
    }
    
    public void Enable(bool state) {
        gameObject.SetActive(state);
    }
}
}
