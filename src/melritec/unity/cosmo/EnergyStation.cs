/*
 * Blocks a set of map tiles behind a force field and can release them. Start calls ShieldOn 0.2 s
 * later, which marks each stop tile as a Hill obstacle in MapManager and activates the shield
 * objects. ShieldOff clears the obstacle, makes the tiles Passable, and after one second fades the
 * shields out and deactivates them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.cosmo
{
    public class EnergyStation : MonoBehaviour
    {
        public List<Tile> stopTiles = new List<Tile>();
        public List<GameObject> shield = new List<GameObject>();

        private void Start()
        {
            // Invoke finds the method by its name string, so renaming ShieldOn stops it from ever
            // being called.
            Invoke("ShieldOn", 0.2f);
        }

        private void ShieldOn()
        {
            if (stopTiles.Count > 0) {
                for (int i = 0; i < stopTiles.Count; i++) {
                    MapManager.Instance.SetCellObstacleType(stopTiles[i].MapPosition, ObstacleType.Hill);
                }
            }
            if (shield.Count > 0) {
                for (int i = 0; i < shield.Count; i++) {
                    shield[i].SetActive(true);
                }
            }
        }

        public void ShieldOff()
        {
            if (stopTiles.Count > 0) {
                for (int i = 0; i < stopTiles.Count; i++) {
                    MapManager.Instance.SetCellObstacleType(stopTiles[i].MapPosition, ObstacleType.None);
                    // Also sets the tile's own tileType, which ShieldOn never changes; only the
                    // map obstacle is set there.
                    stopTiles[i].GetComponent<Tile>().tileType = TileType.Passable;
                }
            }
            if (shield.Count > 0) {
                StartCoroutine(Animtation(1f));
            }
        }

        private System.Collections.IEnumerator Animtation(float time)
        {
            yield return new WaitForSeconds(time);

            for (int i = 0; i < shield.Count; i++) {
                shield[i].animation.CrossFade("force_field_fade");
            }

            // The wait uses the first shield's clip length for every shield; the non-empty check
            // in ShieldOff keeps shield[0] valid.
            yield return new WaitForSeconds(shield[0].animation["force_field_fade"].length);

            for (int i = 0; i < shield.Count; i++) {
                shield[i].SetActive(false);
            }
        }
    }
}
