/*
 * Holds one map cell's grid coordinates and tile type. While debugging is on, it draws a wire
 * sphere of radius 0.5 in the editor, colored by type.
 */
using UnityEngine;

namespace melritec.unity.cosmo
{
  public class Tile : MonoBehaviour
  {
    public TileType tileType;
    public int X;
    public int Y;
    public static bool pisDebug;

    /// <summary>
    /// This property is backed by a static field, so setting it on one tile switches gizmos for
    /// every tile.
    /// </summary>
    public bool isDebug
    {
      get
      {
        return Tile.pisDebug;
      }
      set
      {
        Tile.pisDebug = value;
      }
    }

    public Point MapPosition
    {
      get
      {
        return new Point(this.X, this.Y);
      }
    }

    private void OnDrawGizmos()
    {
      if (!Tile.pisDebug)
        return;
      switch (this.tileType)
      {
        case TileType.Flyable:
          Gizmos.color = Color.cyan;
          break;
        case TileType.Passable:
          Gizmos.color = Color.yellow;
          break;
        case TileType.Unpassable:
          Gizmos.color = Color.magenta;
          break;
      }
      Gizmos.DrawWireSphere(this.transform.position, 0.5f);
    }
  }
}
