/*
 * Plays looping background music and short button clicks through a fixed set of AudioSources: the
 * last source is reserved for music, and the rest are shared by clicks. Both play methods re-read
 * the PLAYER_VOLUMN preference on every call and treat a missing key as sound on, so a changed
 * setting applies on the next call. The instance persists across scene loads.
 */
using UnityEngine;

public class CSoundManager : MonoBehaviour {
    private static CSoundManager m_Instance;
    private static object        m_SingletonObject = new object();
    public static CSoundManager  Instance {
        get {
            lock (m_SingletonObject) {
                if (m_Instance == null) {
                    GameObject prefab = Instantiate(Resources.Load<GameObject>("Prefabs/SoundManager"));
                    m_Instance = prefab.GetComponent<CSoundManager>();
                }
                return m_Instance;
            }
        }
    }
    public static CSoundManager GetInstance() {
        return Instance;
    }
    [SerializeField] private AudioClip           m_BGSound;
    [SerializeField] private AudioClip           m_ButtonSound;
    [SerializeField] private AudioSource[]       m_AudioSources;
                     private bool                m_CanPlay;
	void Awake () {
        m_Instance = this;
        DontDestroyOnLoad(this);
    }
    void Start() {
        m_CanPlay = PlayerPrefs.GetInt("PLAYER_VOLUMN", 1) == 1;
        PlayBGSound();
    }
    public void PlayBGSound() {
        m_CanPlay = PlayerPrefs.GetInt("PLAYER_VOLUMN", 1) == 1;
        // Music always uses the last source. With sound off the source is stopped; with sound on
        // it is started only if idle, so repeated calls do not restart the track.
        int index = m_AudioSources.Length - 1;
        if (!m_CanPlay) {
            m_AudioSources[index].Stop();
            return;
        }
        if (!m_AudioSources[index].isPlaying) {
            m_AudioSources[index].clip = m_BGSound;
            m_AudioSources[index].loop = true;
            m_AudioSources[index].Play();
        }
    }
    public void PlayButtonSound() {
        m_CanPlay = PlayerPrefs.GetInt("PLAYER_VOLUMN", 1) == 1;
        if (!m_CanPlay) return;
        // Picks the first idle source; if all are busy the click is dropped. The last source is
        // kept for the music.
        for (int i = 0; i < m_AudioSources.Length - 1; ++i) {
            if (!m_AudioSources[i].isPlaying) {
                m_AudioSources[i].clip = m_ButtonSound;
                m_AudioSources[i].loop = false;
                m_AudioSources[i].Play();
                break;
            }
        }
    }
}
