using UnityEngine;

public class DestroyAfterSecond : MonoBehaviour {

    float destroyAfter = 1;

	// Use this for initialization
	void Start () {
        // Removes the whole GameObject one second after it starts.
        Destroy(gameObject, destroyAfter);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
