/*
 * Keeps the first loaded copy of this object alive across scene loads and destroys any later copy,
 * so the object exists once however often its scene reloads.
 */
using UnityEngine;

public class CommonPrefabs : MonoBehaviour {

    // The copy kept across scene loads; a lookup by name could find a newly loaded copy instead.
    private static GameObject instance = null;

	// Use this for initialization
	void Awake () {
        if( (instance != null) && (instance != gameObject))
        {
            UnityEngine.Object.Destroy(gameObject);
        }
        else
        {
            instance = gameObject;
            UnityEngine.Object.DontDestroyOnLoad(gameObject);
        }
	}

	// Update is called once per frame
	void Update () {
	
	}

    // Use this for initialization
	void Start () {
	
	}
}
