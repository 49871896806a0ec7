/*
 * Lifts this object upward once a collider tagged Car enters its trigger. It rises 20 units per
 * second each frame until its world y reaches 10, then deactivates itself.
 */
using UnityEngine;

public class Gif : MonoBehaviour
{
    private bool keyColision;
    private float y;
    [SerializeField]
    private Particle particle;

    // Start is called before the first frame update
    void Start()
    {
        keyColision = false;
        y = transform.position.y;
    }

    // Update is called once per frame
    void Update()
    {
        if (keyColision)
        {
            EventGif();
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        Debug.Log("collision");
        if (col.gameObject.tag == "Car")
        {
            keyColision = true;
        }
    }

    void EventGif()
    {
        y += Time.deltaTime * 20f;
        transform.position = new Vector3(transform.position.x, y, transform.position.z);
        // This checks world y, so an object that already sits at or above 10 hides on the first
        // frame after being hit.
        if(gameObject.transform.position.y >= 10)
        {
            keyColision = false;
            gameObject.SetActive(false);
        }
    }
}
