/*
 * Counts spawn rounds through the CurrentDelay setter. Each new value is mirrored into
 * CurrentCounterDelay. When the value reaches SpawRoundDelay while the game is playing, both reset
 * to 0, the end-button callback is unhooked, and BonusManager spawns for this controller; setting
 * an unchanged value does nothing.
 */
using System;
using UnityEngine;
using melritec.unity.NGUI.Use;

namespace melritec.unity.cosmo
{
  [Serializable]
  public class SpawnController : BaseSpawnController
  {
    public override int CurrentDelay
    {
      get
      {
        return this.CurrentDelay_;
      }
      set
      {
        if (this.CurrentDelay_ == value)
          return;
        this.CurrentDelay_ = value;
        this.CurrentCounterDelay = value;
        if (this.CurrentDelay_ != this.SpawRoundDelay || !Application.isPlaying)
          return;
        this.CurrentDelay_ = this.CurrentCounterDelay = 0;
        if (this.callBackRef != null)
        {
          InputManager.Instance.bEnd.GetComponent<UIButtonClick>().OnMouseUpClick -= this.callBackRef;
          this.callBackRef = null;
        }
        BonusManager.Instance.ControllerSpawn(this);
      }
    }
  }
}
