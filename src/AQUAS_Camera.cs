/*
 * Makes the attached camera render a depth texture while this component is enabled, and sets its
 * depth texture mode to None when disabled.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[AddComponentMenu("AQUAS/AQUAS Camera")]
public class AQUAS_Camera : MonoBehaviour {

    bool started = false;
    void Start()
    {
        Set(true);
        started = true;
    }

    void Set(bool bDepth)
    {
        Camera cam = GetComponent<Camera>();

        if (bDepth)
        {
            if (cam.depthTextureMode != DepthTextureMode.Depth)
            {
                cam.depthTextureMode = DepthTextureMode.Depth;
            }
        }
        else
        {
            if (cam.depthTextureMode != DepthTextureMode.None)
            {
                cam.depthTextureMode = DepthTextureMode.None;
            }
        }
    }

    void OnEnable()
    {
        // On the first enable, Unity calls OnEnable before Start, so Start applies the setting
        // instead.
        if(started == true)Set(true);
    }

    void OnDisable()
    {
        Set(false);
    }
}
