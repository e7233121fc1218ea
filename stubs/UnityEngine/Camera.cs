// Stand-in for Unity's UnityEngine.Camera and Canvas: nothing renders, they only hold their
// settings. Camera.main is the camera on the active object named "Main Camera".
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                GameObject go = GameObject.Find("Main Camera");
                return go != null ? go.GetComponent<Camera>() : null;
            }
        }

        /// <summary>
        /// Width over height of the target texture when there is one; 16:9 otherwise.
        /// </summary>
        public float aspect
        {
            get { return targetTexture != null ? (float)targetTexture.width / targetTexture.height : 16f / 9f; }
        }

        public RenderTexture targetTexture { get; set; }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }
}
