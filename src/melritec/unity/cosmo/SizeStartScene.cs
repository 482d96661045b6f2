/*
 * Keeps the start-scene layout when the screen is wider than a 1.4 aspect ratio and at least 800
 * pixels wide, as with 800×480. Otherwise, as with 1024×768, it shifts the menu and text anchors
 * and rescales the text.
 */
using UnityEngine;
using melritec.unity.NGUI.UI;
using melritec.unity.NGUI.Use;

namespace melritec.unity.cosmo
{
  public class SizeStartScene : MonoBehaviour
  {
    public GameObject menu;
    public GameObject text;
    private float ScreenWidth;

    private void Start()
    {
      if ((double) Screen.width / (double) Screen.height > 1.39999997615814 && Screen.width >= 800)
        return;
      this.menu.GetComponent<UIAnchor>().relativeOffset.x = -90f;
      this.text.GetComponent<UIAnchor>().relativeOffset.x = 0.28f;
      this.text.transform.localScale = new Vector3(630318.4f, 349629.6f, 1f);
    }
  }
}
