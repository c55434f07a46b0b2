using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Image drawn only where the stencil differs, so it shows outside the mask area instead of inside
/// it.
/// </summary>
public class InvertedMaskImage : Image {
    // Returns a duplicated material instance with inverse stencil compare function

    private Material _stencilInverseMaterial;

    public override Material materialForRendering {
        get {
            // A new material is created on every read of this property; the one of the last read,
            // which it replaces, is destroyed.
            if (_stencilInverseMaterial != null) Destroy(_stencilInverseMaterial);
            Material stencilInverseMaterial = Instantiate(base.materialForRendering);
            stencilInverseMaterial.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.NotEqual);
            _stencilInverseMaterial = stencilInverseMaterial;
            return stencilInverseMaterial;
        }
    }
}
