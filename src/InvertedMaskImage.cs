/*
 * An Image whose stencil comparison is NotEqual, so under a UI Mask it draws outside the mask's
 * area instead of inside it.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class InvertedMaskImage : Image
{
    public override Material materialForRendering
    {
        get
        {
            Material material = base.materialForRendering;
            material.SetInt("_StencilComp", (int)CompareFunction.NotEqual);
            return material;
        }
    }
}
