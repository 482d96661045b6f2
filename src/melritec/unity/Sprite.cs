/*
 * Shows one frame of a texture atlas on a mesh by rewriting the mesh's UVs. ReadAtlas parses a
 * big-endian binary description from the TextAsset and puts the atlas texture on the renderer's
 * shared material. SetTextureWithIndex initializes lazily: it reads the atlas and saves the mesh's
 * untouched UVs into oldUv. It then maps every saved UV into the chosen frame's rectangle. Because
 * each call starts again from oldUv, repeated calls do not stack their transforms.
 */
using System.IO;
using UnityEngine;

namespace melritec.unity
{
	public class Sprite : MonoBehaviour
	{
		public Texture2D Texture;
		public TextAsset Txa;
		public bool isDebug
		{		
			get
			{
				return pisDebug;
			}		
			set
			{
				pisDebug = value;
			}		
		
		}
        /// <summary>
        /// The first read parses the atlas. If ReadAtlas returns early because a reference is
        /// missing, this stays 0. The setter is empty, so assignments are discarded.
        /// </summary>
        public int SpriteCount
        {
            get
            {
                if (!isAtlasRead)
                {
                    ReadAtlas();
                }
                return numSprites;
            }
            private set
            {
            }
        } 
		private bool pisDebug;
		Rect[] rects;
		RectOffset[] offsets;	
		int numSprites;
		int width;
		int height;		
		bool isAtlasRead = false;
		bool isInit = false;
	
		/// <summary>
		/// Holds the UVs as they were before any remap. SetTextureWithIndex builds every frame from
		/// this base.
		/// </summary>
		[HideInInspector]
		public Vector2[] oldUv = null;
		/// <summary>
		/// Index applied by the last SetTextureWithIndex call.
		/// </summary>
		[HideInInspector]
		public int m_Index = 0;
	
		//=============================================================================================
		private void Init ()
		{
			if (!isAtlasRead) 
			{								
				ReadAtlas ();
			}
			InitOldUV ();		
			isInit = true;
		}			
		//=============================================================================================		
		public void InitOldUV ()
		{
			Mesh mesh = GetMesh ();		
			// The UVs are saved only while the array is empty, so a later call cannot capture
			// already-remapped UVs as the base.
			if (oldUv == null || oldUv.Length == 0) 
			{				
				oldUv = (Vector2[])mesh.uv.Clone ();				
			}		
		}
		//=============================================================================================	
		private void ReadAtlas ()
		{
		
			// Returns without setting isAtlasRead, so the next SpriteCount or Init call tries
			// again.
			if ((Txa == null) || (Texture == null) || (renderer == null) ||
			    (renderer.sharedMaterial == null))
			{			
				return;			
			}
			// The layout is three 4-byte ints (width, height, count), then count rects of four
			// ints, then count null-terminated names, then count offsets of four ints.
			Stream stream = new MemoryStream (Txa.bytes);
			BinaryReader br = new BinaryReader (stream);			
		
			width = BytesToInt (br.ReadBytes (4));				
			height = BytesToInt (br.ReadBytes (4));				
			numSprites = BytesToInt (br.ReadBytes (4));			
		
			rects = new Rect[numSprites];			
			offsets = new RectOffset[numSprites];
		
			int i;
			for (i=0; i < numSprites; i++)
			{
				// The four ints are x, y, width and height in pixels. TextureOffset's flip shows
				// that y is measured from the top.
				rects [i] = new Rect (
				                BytesToInt (br.ReadBytes (4)), 
				                BytesToInt (br.ReadBytes (4)), 
				                BytesToInt (br.ReadBytes (4)), 
				                BytesToInt (br.ReadBytes (4))
				        );
			}		
			
			// Each name is read char by char up to its terminator and discarded, which moves the
			// stream past the names.
			for (i=0; i < numSprites; i++)
			{
				int endOfsprite;
				while ((endOfsprite = br.ReadChar ()) != 0)
				{
				}
			}
						
			for (i=0; i < numSprites; i++)
			{
				// The ints follow Unity's RectOffset order: left, right, top, bottom.
				offsets [i] = new RectOffset (
				                BytesToInt (br.ReadBytes (4)),
				                BytesToInt (br.ReadBytes (4)),
				                BytesToInt (br.ReadBytes (4)),
				                BytesToInt (br.ReadBytes (4))
				        );
			}		
			
			renderer.sharedMaterial.mainTexture = Texture;
			isAtlasRead = true;
		}		
		//=============================================================================================
		private Mesh GetMesh ()
		{
			Mesh m_Mesh = null;
			MeshFilter mf = GetComponent<MeshFilter> ();
			if (mf != null) 
			{					
				m_Mesh = mf.mesh; // this sprite's own copy, so its uv changes reach no other user of the mesh				
			} 
			else 
			{				
				SkinnedMeshRenderer smr = GetComponent<SkinnedMeshRenderer> ();
				if (smr == null) {				
					Debug.LogError ("Render of a mesh not found");								
				} else {				
					// A skinned mesh is edited through sharedMesh, so the UV change reaches every
					// renderer that shares it.
					m_Mesh = smr.sharedMesh;					
				}
			}
			return m_Mesh;		
		}
		//=============================================================================================
		public void SetTextureWithIndex (int index)
		{
			if (!isInit) 
			{			
				Init ();
			}
			// If another component has swapped the material's texture, the atlas is re-read, and
			// re-reading puts Texture back on the material.
			if (renderer.sharedMaterial.mainTexture != Texture) 
			{						
				ReadAtlas ();			
			}		
		
		
			Mesh m_Mesh = GetMesh ();					
			Vector2 toScale = TextureScale (index);							
			Vector2 toOffset = TextureOffset (index);		
			// The length comes from the current mesh, so oldUv needs at least this many entries.
			Vector2[] uv = new Vector2[m_Mesh.uv.Length];	
			for (int i = 0; i < uv.Length; i++) {				
				// Example: frame x=64, y=0, w=64, h=32 in a 256x128 atlas gives scale (0.25, 0.25)
				// and offset (0.25, 0.75), so UV (1,1) maps to (0.5, 1.0).
				uv [i] = new Vector2 (oldUv [i].x * toScale.x + toOffset.x, oldUv [i].y * toScale.y + toOffset.y);
			}		
		
			m_Index = index;
			m_Mesh.uv = uv;
		}
		//=============================================================================================
		public Rect GetRect (int index)
		{
			return rects [index];
		}
		//=============================================================================================		
		public float GetHeight (int index)
		{
			return rects [index].height;
		}
		//=============================================================================================
		public float GetWidth (int index)
		{
			return rects [index].width;
		}
		//=============================================================================================
		public Vector2 TextureOffset (int index)
		{
			// Atlas y grows downward while UV v grows upward, so the frame's lower edge lies at 1
			// - (y + h) / height.
			return new Vector2 (rects[index].x / width, 1 - (rects[index].y + rects[index].height) / height);
		}
		//=============================================================================================
		public Vector2 TextureScale (int index)
		{
			return new Vector2 (rects[index].width / width, rects[index].height / height);
		}
		//=============================================================================================
		int BytesToInt (byte[] arr)
		{
			// Big-endian: the bytes 00 00 01 00 give 256.
			return (arr [0] << 24) | (arr [1] << 16) | (arr [2] << 8) | (arr [3]);
		}
		//=============================================================================================
		void OnDrawGizmos ()
		{
			if (isDebug) {
				Gizmos.color = Color.green;
				Gizmos.DrawWireSphere (transform.position, 0.5f);
			}
		}	
		//=============================================================================================
	}		
}
