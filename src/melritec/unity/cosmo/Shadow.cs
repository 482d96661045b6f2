/*
 * Keeps shadow objects under living units. Units registered through AddUnitToShadowControl are
 * visited every frame, and null or dead ones are dropped from the list. Each remaining unit's
 * UnitShadow is placed at the unit's position plus a flying or a ground offset, and it follows the
 * unit's Z rotation. Start must run before any unit is registered, because it creates the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.cosmo
{
  public class Shadow : MonoBehaviour
  {
    public static Shadow Instance;
    public Vector3 shadowFlyOffset;
    public Vector3 shadowGroundOffset;
    private List<Unit> Units;

    private void Start()
    {
      Shadow.Instance = this;
      this.Units = new List<Unit>(10);
    }

    private void Update()
    {
      if (this.Units == null)
        return;
      for (int index = 0; index < this.Units.Count; ++index)
      {
        if (this.Units[index] == null || this.Units[index].IsDead)
          this.Units.RemoveAt(index--);
        else
        {
          if (this.Units[index].ObstacleKind == ObstacleType.UnitFly)
            this.Units[index].UnitShadow.transform.position = this.Units[index].transform.position + this.shadowFlyOffset;
          else
            this.Units[index].UnitShadow.transform.position = this.Units[index].transform.position + this.shadowGroundOffset;
          this.Units[index].UnitShadow.transform.localEulerAngles = new Vector3(270f, 180f, this.Units[index].transform.localEulerAngles.z);
        }
      }
    }

    public void AddUnitToShadowControl(Unit unit)
    {
      this.Units.Add(unit);
    }
  }
}
