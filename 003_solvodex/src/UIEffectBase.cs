/*
 * Base class for the mesh effects below. It lazily builds a ComRef whose lookup finds the nearest
 * UIEffect_ConfigManager on this object or its parents, and it leaves the UI mesh as it is.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class UIEffectBase : BaseMeshEffect
{
    protected ComRef<UIEffect_ConfigManager> _configManager;
    protected ComRef<UIEffect_ConfigManager> ConfigManager
    {
        get
        {
            if (_configManager == null)
            {
                // Created on the first read and reused afterwards; the lambda carries the lookup
                // itself.
                _configManager = new ComRef<UIEffect_ConfigManager>(
                    () => { return this.transform.GetComponentInParent<UIEffect_ConfigManager>(); });
            }

            return _configManager;
        }
    }

    protected UIEffectBase()
    {

    }

    protected override void OnEnable()
    {
        base.OnEnable();

    }

    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// An empty body leaves the vertices untouched, because these effects change transforms and
    /// colours rather than the mesh.
    /// </summary>
    public override void ModifyMesh(VertexHelper vh)
    {

    }
}
