/*
 * Plays a sprite-sheet animation on this renderer's shared material. Start sets the texture scale
 * to one cell. A coroutine then steps through FrameSizeX × FrameSizeY cells, wrapping back to 0,
 * and waits 1 / FramesPerSecond seconds between cells.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace melritec.unity.cosmo
{
  public class SlideShow : MonoBehaviour
  {
    public Texture2D SpriteTexture;
    public int FrameSizeX = 1;
    public int FrameSizeY = 1;
    public int FramesPerSecond = 10;
    private int m_CurrentFrame = -1;

    private void Start()
    {
      this.renderer.sharedMaterial.SetTextureScale("_MainTex", new Vector2(1f / (float) this.FrameSizeY, 1f / (float) this.FrameSizeX));
      this.StartCoroutine(this.updateTiling());
    }

    private IEnumerator updateTiling()
    {
      while (true)
      {
        ++this.m_CurrentFrame;
        if (this.m_CurrentFrame >= this.FrameSizeX * this.FrameSizeY)
          this.m_CurrentFrame = 0;
        // Example with FrameSizeX 2 and FrameSizeY 4: frame 5 gives x = 5/4 − 1 = 0.25 and y = 1/2
        // = 0.5.
        Vector2 offset = new Vector2((float) this.m_CurrentFrame / (float) this.FrameSizeY - (float) (this.m_CurrentFrame / this.FrameSizeY), (float) (this.m_CurrentFrame / this.FrameSizeY) / (float) this.FrameSizeX);
        this.renderer.sharedMaterial.SetTextureOffset("_MainTex", offset);
        yield return new WaitForSeconds(1f / (float) this.FramesPerSecond);
      }
    }
  }
}
