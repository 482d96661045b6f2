/*
 * Fits the camera viewport to a fixed aspect ratio by shrinking and centring it, which leaves bars
 * either top and bottom or left and right.
 */
using UnityEngine;
using melritec.unity.NGUI.Internal;

namespace melritec.unity.cosmo
{
public class Resize : MonoBehaviour
{
	public Camera cam;

	public float targetaspect = 4.0f / 3.0f;


	void Start ()
	{
		
		// With a 4:3 target, a 16:9 camera gives 1.333, so the width is 0.75 at x 0.125. A 5:4
		// camera gives 0.9375, so the height is 0.9375 at y 0.03125.
		float windowaspect = cam.aspect / targetaspect;
	
		if (windowaspect < 1.0f) {
			
			Rect rect = cam.rect;
			
			rect.width = 1.0f;
			rect.height = windowaspect;
			rect.x = 0;
			rect.y = (1.0f - windowaspect) / 2.0f;

			cam.rect = rect;
			
		}
		else  {
		
			float scalewidth = 1.0f / windowaspect;
			Rect rect = cam.rect;
			
			rect.width = scalewidth;
			rect.height = 1f;
			rect.x = (1.0f - scalewidth) / 2.0f;
			rect.y = 0;
			
			cam.rect = rect;

		}
	}
}
}
