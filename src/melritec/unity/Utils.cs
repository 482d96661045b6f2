/*
 * Static helpers that fit legacy GUIText and GUITexture positions to the screen, start the log,
 * create one instance per prefab, format times and give series numerals. The static constructor
 * picks a correction row once, by exact screen resolution, the first time the class is used. When
 * no row matches, it falls back to all-ones defaults. Later changes to the resolution are not
 * seen.
 */
using UnityEngine;
using System.Collections.Generic;
using melritec.unity.cosmo;

namespace melritec.unity
{
    public class Utils : MonoBehaviour
    {

        /// <summary>
        /// Keys are "width_height"; each value is { leftRightScale, upDownScale, glyphScale }.
        /// </summary>
        private static Dictionary<string, float[]> resolutionScaleTable;
        private static float[] curResolusionParams;
        private static float[] defResolusionParams;
        public static List<GameObject> ObjectInstance;

        static Utils()
        {
            curResolusionParams = null;
            defResolusionParams = new float[] { 1.0f, 1.0f, 1.0f };

            resolutionScaleTable = new Dictionary<string, float[]>();
            ObjectInstance = new List<GameObject>();

            // Resolution: { leftRightScale, upDownScale, glyphScale }            
            resolutionScaleTable.Add("480_320", new float[] { 0.970F, 1.00f, 0.95f });
            resolutionScaleTable.Add("1024_768", new float[] { 0.970F, 1.00f, 0.70f });
            resolutionScaleTable.Add("1280_800", new float[] { 0.960F, 1.00f, 0.60f });
            resolutionScaleTable.Add("1280_1024", new float[] { 0.960F, 1.00f, 0.60f });

            string res = string.Format("{0}_{1}", Screen.width, Screen.height);
            if (resolutionScaleTable.ContainsKey(res))
            {
                curResolusionParams = resolutionScaleTable[res];
            }
            else
            {
                // CorrectGUITextPosition compares against this exact array reference to tell the
                // fallback apart from a table row.
                curResolusionParams = defResolusionParams;
            }
        }

        public static void InitLog()
        {
            // Runs only once: if a log file is already set, it returns straight away.
            if (Log.checkLogFile())
                return;
            Log.setLogFile(Application.persistentDataPath + "/log.txt");
            Log.message("Log started...");
        }

        /// <summary>
        /// Tracks prefabs, not instances. A second call with the same prefab returns null even if
        /// the first instance was destroyed, so callers must handle null.
        /// </summary>
        public static GameObject createSingleton(string name, GameObject prefab)
        {
            if (!ObjectInstance.Contains(prefab))
            {
                ObjectInstance.Add(prefab);
                GameObject handle = (GameObject)Instantiate(prefab);
                handle.name = name;
                return handle;
            }

            return null;
        }

        //-----------------------------------------------
        public static void CorrectGUITextPosition(GUIText pTextObj, Vector3 pOffset, float pScaleCoeff, float pAspectRatio)
        {
            // Turns the pixel offset into a screen fraction. Example: 100 px on a 1024-wide screen
            // with coefficient 1 and row scale 0.97 adds about 0.0947.
            pOffset.x += pScaleCoeff * pTextObj.pixelOffset.x / ((float)Screen.width) * curResolusionParams[0];
            pOffset.y += pScaleCoeff * pTextObj.pixelOffset.y / ((float)Screen.height) * curResolusionParams[1];
            pOffset.z = pTextObj.transform.position.z;
            pTextObj.transform.position = pOffset;

            pOffset = pTextObj.transform.localScale;
            // A zero aspect ratio is only logged, and execution goes on.
            if (pAspectRatio == 0.0f)
            {
                Log.error("CorrectGUITextPosition pAspectRatio == 0.0f");
            }

            // For resolutions in the table, only glyphScale is applied. Otherwise the scale uses
            // pScaleCoeff, and x is divided by the aspect ratio.
            if (curResolusionParams != defResolusionParams)
            {
                pOffset *= curResolusionParams[2];
            }
            else
            {
                pOffset *= pScaleCoeff;
                pOffset.x = pOffset.x / pAspectRatio;
            }
            pTextObj.transform.localScale = pOffset;
        }

        //-----------------------------------------
        public static void CorrectGUITexturePosition(GUITexture pTextureObj, Vector3 pOffset, float pScaleCoeff)
        {
            // The inset is scaled, its x and y move into the transform position as screen
            // fractions, and then they are zeroed so the offset is not applied twice.
            Rect lRect = pTextureObj.pixelInset;
            lRect.width *= pScaleCoeff;
            lRect.height *= pScaleCoeff;

            pOffset.x = pOffset.x + pScaleCoeff * lRect.x / Screen.width;
            pOffset.y = pOffset.y + pScaleCoeff * lRect.y / Screen.height;
            pOffset.z = pTextureObj.transform.position.z;
            pTextureObj.transform.position = pOffset;

            lRect.x = 0;
            lRect.y = 0;
            pTextureObj.pixelInset = lRect;
        }

        //---------------------------------------------
        public static string TimeToString(float pTime)
        {
            // Only the Hours part (0 to 23) is printed, so 90000 s gives "01:00:00".
            System.TimeSpan lSpan = System.TimeSpan.FromSeconds(pTime);
            return string.Format("{0}:{1}:{2}", lSpan.Hours.ToString("D2"), lSpan.Minutes.ToString("D2"), lSpan.Seconds.ToString("D2"));
        }

        //--------------------------------------------
        public static string GetUnitSeries(int pSeries)
        {
            // Zero-based: 0 gives "I" and 3 gives "IV"; any other value gives an empty string.
            switch (pSeries)
            {
                case 0:
                    return "I";
                case 1:
                    return "II";
                case 2:
                    return "III";
                case 3:
                    return "IV";
                default:
                    return "";
            }
        }
    }
}
