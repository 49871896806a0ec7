/*
 * Exposes the scene's UNET network manager as CNetworkManager and keeps it in Unity's
 * NetworkManager.singleton slot rather than a field of its own. Instance spawns
 * Prefabs/NetworkManager when the slot is empty, and Awake overwrites the slot with each new copy;
 * the as cast yields null when the slot holds another manager type.
 */
using UnityEngine;
using UnityEngine.Networking;

public class CNetworkManager : NetworkManager {
    private static object m_SingletonObject = new object();
    public static CNetworkManager Instance {
        get {
            lock (m_SingletonObject) {
                if (NetworkManager.singleton == null) {
                    GameObject prefab = Instantiate(Resources.Load<GameObject>("Prefabs/NetworkManager"));
                    NetworkManager.singleton = prefab.GetComponent<CNetworkManager>();
                }
                return NetworkManager.singleton as CNetworkManager;
            }
        }
    }
    public static CNetworkManager GetInstance() {
        return Instance;
    }
    void Awake() {
        NetworkManager.singleton = this;
    }
}
