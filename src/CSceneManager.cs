/*
 * Wraps Unity scene loading behind a lazily created singleton and ties scenes to CEnum.EScene by
 * name. An enum member's name is passed as the scene name, and GetScene parses the active scene's
 * name back into the enum.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CSceneManager : MonoBehaviour {
    private static CSceneManager m_Instance;
    private static object        m_SingletonObject = new object();
    public static CSceneManager  Instance {
        get {
            lock (m_SingletonObject) {
                if (m_Instance == null) {
                    GameObject prefab = Instantiate(Resources.Load<GameObject>("Prefabs/SceneManager"));
                    m_Instance = prefab.GetComponent<CSceneManager>();
                }
                return m_Instance;
            }
        }
    }
    public static CSceneManager GetInstance() {
        return Instance;
    }
	void Awake () {
        m_Instance = this;
    }
    public void LoadScene(CEnum.EScene sceneName) {
        SceneManager.LoadScene(sceneName.ToString());
    }
    public void LoadSceneAsync(CEnum.EScene sceneName, System.Action complete = null) {
        StartCoroutine(HandleLoadSceneAsync(sceneName, complete));
    }
    /// <summary>
    /// Yielding the AsyncOperation resumes the coroutine once loading finishes. Because the
    /// coroutine runs on this component, complete is reached only if this object survives the load.
    /// </summary>
    private IEnumerator HandleLoadSceneAsync(CEnum.EScene sceneName, System.Action complete = null) {
        AsyncOperation scene = SceneManager.LoadSceneAsync(sceneName.ToString());
        yield return scene;
        if (complete != null) complete();
    }
    public string GetSceneName() {
        return SceneManager.GetActiveScene().name;
    }
    /// <summary>
    /// Enum.Parse throws ArgumentException when the active scene's name matches no EScene member.
    /// </summary>
    public CEnum.EScene GetScene() {
        return (CEnum.EScene)System.Enum.Parse(typeof(CEnum.EScene), SceneManager.GetActiveScene().name);
    }
}
