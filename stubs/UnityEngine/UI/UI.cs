// Stand-in for Unity's UnityEngine.UI RawImage and Slider: they hold their values; nothing draws.
namespace UnityEngine.UI
{
    public class RawImage : MonoBehaviour
    {
        private Material m_Material;

        public Texture texture { get; set; }

        /// <summary>
        /// Each image gets its own material on first use.
        /// </summary>
        public Material material
        {
            get { return m_Material ?? (m_Material = new Material()); }
        }
    }

    public class Slider : MonoBehaviour
    {
        private float m_Value;

        /// <summary>
        /// Kept within 0..1.
        /// </summary>
        public float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp01(value); }
        }
    }
}
