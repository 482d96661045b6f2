/*
 * Adds two parallax background layers to the base camera manager. OnCameraMove moves the camera
 * along the line to a clicked point and drags both backgrounds along at smaller rates. Move
 * scrolls each background's texture offset by the base class's translation. On first scroll each
 * background gets its own copy of its material, and the offsets are written to that copy.
 */
using melritec.unity.NGUI.Use;
using UnityEngine;
using melritec.unity;

namespace melritec.unity
{
public class CameraManager : BaseCameraManager
{
    public UITexture backBig;// is here properties of backs
    public UITexture backSmall;
    private Material backBigMaterial;   // the backs' own materials, made once
    private Material backSmallMaterial;
    
    public override void OnCameraMove(Vector3 clickPos, float newAbsSpeed)
    {
        // A bounds axis is zeroed when the click falls outside the xMin/xMax or zMin/zMax range,
        // so the camera moves only along axes inside the bounds.
        Vector3 abstrPos = transform.position - clickPos;
        if (clickPos.x < xMin || clickPos.x > xMax)
            abstrPos.x = 0;
        if (clickPos.z < zMin || clickPos.z > zMax)
            abstrPos.z = 0;

        if (!backgroundMove)
            return ;
        // The sign of the zoom speed sets the direction: a negative value moves toward the click
        // point until the height is 7.5 or less, and a positive value moves away until it reaches
        // 30.
        if (GetCameraZoomSpeed() < 0) // up camera
        {
            if (transform.position.y <= 7.5f)
                return;
            
            transform.Translate(-abstrPos * (newAbsSpeed * 65)*Time.deltaTime, Space.World);
            // The backgrounds move at 45/65 and 15/65 of the camera's rate, which gives the
            // layered depth.
            backBig.transform.Translate(-abstrPos * (newAbsSpeed * 45) * Time.deltaTime, Space.World);
            backSmall.transform.Translate(-abstrPos * (newAbsSpeed * 15) * Time.deltaTime, Space.World);
        }
        else if (GetCameraZoomSpeed() > 0)
        {
            if (transform.position.y >= 30)
                return;
            transform.Translate(abstrPos * (newAbsSpeed * 65) * Time.deltaTime, Space.World);
            backBig.transform.Translate(abstrPos * (newAbsSpeed * 45) * Time.deltaTime, Space.World);
            backSmall.transform.Translate(abstrPos * (newAbsSpeed * 15) * Time.deltaTime, Space.World);
        }
    }

    public override void Move(bool move)
    {
        base.Move(move);
        if (backgroundMove)
        {
            if (backBig != null)
            {
                Vector2 currentUV = new Vector2(translation.x * 0.001f, translation.z * 0.012f);
                // A copy is made the first time and whenever the texture's material is replaced.
                if (backBig.material != backBigMaterial) backBig.material = backBigMaterial = new Material(backBig.material);
                backBig.material.mainTextureOffset = new Vector2(
                    backBig.material.mainTextureOffset.x + currentUV.x * 0.08f,
                    backBig.material.mainTextureOffset.y - currentUV.y * 0.018f);
            }
            if (backSmall != null)
            {
                // For the same x translation, the small layer scrolls ten times as fast as the big
                // one; for example, 10 units gives offsets of +0.008 and +0.0008. On y the two
                // layers move in opposite directions.
                Vector2 currentUV = new Vector2(translation.x * 0.01f, translation.z * 0.012f);
                if (backSmall.material != backSmallMaterial) backSmall.material = backSmallMaterial = new Material(backSmall.material);
                backSmall.material.mainTextureOffset = new Vector2(
                    backSmall.material.mainTextureOffset.x + currentUV.x * 0.08f,
                    backSmall.material.mainTextureOffset.y + currentUV.y * 0.05f);
            }
        }
    }
}
}
