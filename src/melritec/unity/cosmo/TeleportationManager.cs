/*
 * Links two teleport tiles through secondTeleport and moves a unit from this tile to the other.
 * Start marks the cell as a teleport and hides both sphere effects. Teleportation ignores units
 * carrying a flag and warns when the far tile is occupied. Otherwise it plays both effects and
 * runs waitSphere, which places the unit, restores the effects, and only then updates the map and
 * input.
 */
using melritec.unity.cosmo.achivements;
using System.Collections;
using UnityEngine;

namespace melritec.unity.cosmo
{
  public class TeleportationManager : BaseActiveTile
  {
    public GameObject secondTeleport;
    public ParticleSystem teleportationSphere;
    public GameObject teleportSides;
    private string telWarning;
    private TeleportationManager secondTel;

    public override void Start()
    {
      base.Start();
      MapManager.Instance.SetMiscBusy(this.MapPosition, MiscType.Teleport);
      this.secondTel = this.secondTeleport.GetComponent<TeleportationManager>();
      this.teleportationSphere.gameObject.SetActive(false);
      this.secondTel.teleportationSphere.gameObject.SetActive(false);
      this.telWarning = LocalizationManager.GetText("TeleportIsBusy");
      // After 0.1 s, the tile sides are hidden if an object already occupies this cell.
      this.StartCoroutine(this.CheckUnitOnTeleport(0.1f));
    }

    public IEnumerator CheckUnitOnTeleport(float t)
    {
      yield return new WaitForSeconds(t);
      if ((bool) MapManager.Instance.GetObjectByCellIndex(this.MapPosition))
        this.TurnTeleports(false);
    }

    public void TurnTeleports(bool state)
    {
      this.teleportSides.gameObject.SetActive(state);
    }

    public void Teleportation(BaseUnit unit)
    {
      if (unit.CaptureFlag != null)
        return;
      if (!this.secondTel.isObjectInCell)
      {
        this.teleportSides.gameObject.SetActive(false);
        this.teleportationSphere.gameObject.SetActive(true);
        // The far sphere starts later by duration / 6.5, for example 0.4 s for a 2.6-second
        // effect.
        this.secondTel.teleportationSphere.startDelay = this.teleportationSphere.duration / 6.5f;
        this.secondTel.teleportationSphere.gameObject.SetActive(true);
        this.secondTel.teleportSides.gameObject.SetActive(false);
        this.StartCoroutine(this.waitSphere(this.teleportationSphere.duration / 2f, unit, this.secondTel.MapPosition));
      }
      else
        unit.ShowPopUpText(this.telWarning, Color.yellow);
    }

    /// <summary>
    /// With t as half the sphere duration, at t the camera moves and the unit is placed on the far
    /// tile. At 2.4t the effects reset. One second later the map records the unit's new cell, the
    /// unit is selected again and input returns, so until then the map still holds the unit at its
    /// old cell.
    /// </summary>
    private IEnumerator waitSphere(float time, BaseUnit unit, Point point)
    {
      yield return new WaitForSeconds(time);
      this.MoveCamera(this.secondTeleport.transform.position);
      InputManager.Instance.UnSelectUnit(unit);
      unit.transform.position = MapManager.Instance.GetPositionByCellIndex(point, unit.MoveType == UnitMoveType.Fly);
      unit.UpdateHealthBarPos();
      yield return new WaitForSeconds(time * 1.4f);
      this.teleportSides.gameObject.SetActive(true);
      this.teleportationSphere.gameObject.SetActive(false);
      this.teleportationSphere.startDelay = 0.0f;
      this.secondTel.teleportationSphere.gameObject.SetActive(false);
      this.secondTel.teleportationSphere.startDelay = 0.0f;
      yield return new WaitForSeconds(1f);
      MapManager.Instance.MoveObject(unit, point);
      InputManager.Instance.SelectUnit(unit, true);
      BaseCameraManager.isMoving = false;
      InputManager.Instance.EnableMovingInput = true;
      if (Achivement.Instance != null)
        Achivement.Instance.teleport = 1;
    }
  }
}
