/*
 * Only when a panel is assigned and the screen is narrower than 1024 pixels, this sets the
 * UIRoot's manual height to 690 and, if a camera object is assigned, moves it to a fixed local
 * position.
 */
using System;
using UnityEngine;
using melritec.unity.NGUI.Use;

namespace melritec.unity.cosmo
{
  public class Size : MonoBehaviour
  {
    public UIRoot panel;
    public UIRoot panel4;
    public GameObject cameraM;

    private void Start()
    {
      if (this.panel != null)
      {
        UIRoot component = this.panel.GetComponent<UIRoot>();
        if (Screen.width < 1024)
        {
          component.manualHeight = 690;
          if (this.cameraM != null)
            this.cameraM.transform.localPosition = new Vector3(-41031f, -6427f, -59440f);
        }
      }
    }
  }
}
