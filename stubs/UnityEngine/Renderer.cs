// Stand-in for UnityEngine.Renderer: holds its materials, property block, sorting and enabled flag; draws
// nothing. As in the engine, reading material(s) first gives this renderer its own copies of the shared ones,
// and a renderer without materials gets a blank one.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] sharedMaterialArray = new Material[0];
        // Instance id of the renderer whose own copies sharedMaterialArray holds (0: still the shared ones).
        private int instancedFor;
        private MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();

        public bool enabled { get; set; } = true;

        public int sortingOrder { get; set; }

        public string sortingLayerName { get; set; } = "Default";

        public Material sharedMaterial
        {
            get
            {
                return sharedMaterialArray.Length > 0 ? sharedMaterialArray[0] : null;
            }
            set
            {
                sharedMaterials = new Material[] { value };
            }
        }

        public Material[] sharedMaterials
        {
            get
            {
                return (Material[])sharedMaterialArray.Clone();
            }
            set
            {
                sharedMaterialArray = value == null ? new Material[0] : (Material[])value.Clone();
                instancedFor = 0;
            }
        }

        public Material material
        {
            get
            {
                InstanceMaterials();
                return sharedMaterialArray[0];
            }
            set
            {
                sharedMaterial = value;
                instancedFor = GetInstanceID();
            }
        }

        public Material[] materials
        {
            get
            {
                InstanceMaterials();
                return (Material[])sharedMaterialArray.Clone();
            }
            set
            {
                sharedMaterials = value;
                instancedFor = GetInstanceID();
            }
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.CopyFrom(propertyBlock);
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            propertyBlock = new MaterialPropertyBlock();
            propertyBlock.CopyFrom(properties);
        }

        // A clone made by Instantiate keeps the original's id here, so it makes its own copies on first use too.
        private void InstanceMaterials()
        {
            if (instancedFor == GetInstanceID() && sharedMaterialArray.Length > 0)
            {
                return;
            }
            if (sharedMaterialArray.Length == 0)
            {
                sharedMaterialArray = new Material[] { new Material() };
            }
            Material[] copies = new Material[sharedMaterialArray.Length];
            for (int i = 0; i < copies.Length; i++)
            {
                copies[i] = sharedMaterialArray[i] == null ? null : new Material(sharedMaterialArray[i]);
            }
            sharedMaterialArray = copies;
            instancedFor = GetInstanceID();
        }
    }
}
