/*
 * Canvas component that sets up curved UI rendering for its child graphics. It picks a text and an
 * image material by shader name, using the tessellated variants when HWTessellation is set. It
 * rebuilds them on enable and whenever the radius or slice count changes. AddEffectToChildren
 * attaches a SolvodexUICurveTessellator to each child Graphic that lacks one.
 * RemoveEffectFromChildren destroys them and clears those graphics' materials, and
 * UpdateTesselators refreshes every attached one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace solvodex
{
    [RequireComponent(typeof(Canvas))]
    [DisallowMultipleComponent]
    [AddComponentMenu("SolvodexUI/Curve")]
    public class SolvodexUICurve : MonoBehaviour
    {
        [SerializeField] private float _radius = 100f;
        [SerializeField] private int _sliceCount = 1;
        Material _imageMaterial = null;
        Material _textMaterial = null;
        public bool HWTessellation = false;

        public Material ImageMaterial
        {
            get
            {
                // Calling UpdateMaterials rebuilds both materials whenever this one is unset.
                if (_imageMaterial == null)
                    UpdateMaterials();
                return _imageMaterial;
            }
        }

        public Material TextMaterial
        {
            get
            {
                if (_textMaterial == null)
                    UpdateMaterials();
                return _textMaterial;
            }
        }

        public int Slice
        {
            // The value is clamped on read as well as on write, because the serialized field can
            // hold values below 1.
            get { return (_sliceCount < 1) ? 1 : _sliceCount; }
            set
            {
                _sliceCount = (value < 1) ? 1 : value;
                UpdateTesselators();
            }
        }

        public float Radius
        {
            get { return _radius; }
            set
            {
                // For example, 0.5 becomes 1, and any change refreshes every tessellator.
                _radius = (value < 1.00f) ? 1.00f : value;
                UpdateTesselators();
            }
        }

        void Start()
        {
        }

        void Update()
        {
        }

        void UpdateMaterials()
        {
            if (HWTessellation)
            {
                _textMaterial = new Material(Shader.Find("SolvodexUI/TextT"));
                _imageMaterial = new Material(Shader.Find("SolvodexUI/ImageT"));
            }
            else
            {
                _textMaterial = new Material(Shader.Find("SolvodexUI/Text"));
                _imageMaterial = new Material(Shader.Find("SolvodexUI/Image"));
            }
        }

        void OnEnable()
        {
            UpdateMaterials();
        }

        public void AddEffectToChildren()
        {
            UpdateMaterials();

            Graphic[] graphics = GetComponentsInChildren<Graphic>(true);
            foreach (var graphic in graphics)
            {
                if (graphic.GetComponent<SolvodexUICurveTessellator>() == null)
                {
                    graphic.gameObject.AddComponent<SolvodexUICurveTessellator>();
                    // SetAllDirty makes the graphic rebuild its mesh and material so that the new
                    // component takes effect.
                    graphic.SetAllDirty();
                }
            }
        }

        public void RemoveEffectFromChildren()
        {
            SolvodexUICurveTessellator[] tessalators = GetComponentsInChildren<SolvodexUICurveTessellator>(true);

            foreach (var tessalator in tessalators)
            {
                // The Graphic is fetched before the tessellator is destroyed, so its material can
                // be reset to null, which returns it to its default material.
                var graphic = tessalator.GetComponent<Graphic>();
                DestroyImmediate(tessalator);
                if (graphic != null)
                    graphic.material = null;
            }
        }

        public void UpdateTesselators()
        {
            // The materials are recreated first so that the current HWTessellation choice is in
            // place before the tessellators refresh.
            UpdateMaterials();

            SolvodexUICurveTessellator[] tessalators = GetComponentsInChildren<SolvodexUICurveTessellator>(true);
            foreach (var tessalator in tessalators)
                tessalator.Refresh();
        }
    }
}
