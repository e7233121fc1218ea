/*
 * Binds the "SceneTop" canvas to the "Main Camera" camera on Awake; both objects must exist by
 * then, or Find returns null and the call throws.
 */
using UnityEngine;

public class CameraBehaviour : MonoBehaviour {

	// Use this for initialization
	void Awake () {
        GameObject top = GameObject.Find("SceneTop");
        top.GetComponent<Canvas>().worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
	}

	// Update is called once per frame
	void Update () {
	}

	// Use this for initialization
	void Start () {
	
	}
}
