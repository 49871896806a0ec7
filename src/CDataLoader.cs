/*
 * Holds one scene component reachable through a lazily created static instance. The first Instance
 * read spawns the Prefabs/DataLoader resource if no copy has run Awake yet, and Awake makes the
 * newest copy the instance.
 */
using UnityEngine;

public class CDataLoader : MonoBehaviour {
    private static CDataLoader m_Instance;
    private static object m_SingletonObject = new object();
    public static CDataLoader Instance {
        get {
            lock (m_SingletonObject) {
                if (m_Instance == null) {
                    GameObject prefab = Instantiate(Resources.Load<GameObject>("Prefabs/DataLoader"));
                    m_Instance = prefab.GetComponent<CDataLoader>();
                }
                return m_Instance;
            }
        }
    }
    public static CDataLoader GetInstance() {
        return Instance;
    }
    void Awake() {
        m_Instance = this;
    }
    void Start() {
    }
}
