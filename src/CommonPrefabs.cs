using UnityEngine;

public class CommonPrefabs : MonoBehaviour {

	// Use this for initialization
	void Awake () {
        GameObject obj = GameObject.Find("CommonPrefabs");

        if( (obj != null) && (obj != gameObject))
        {
            UnityEngine.Object.Destroy(gameObject);
        }
        else
            UnityEngine.Object.DontDestroyOnLoad(gameObject);
	}

	// Update is called once per frame
	void Update () {
	
	}

    // Use this for initialization
	void Start () {
	
	}
}
