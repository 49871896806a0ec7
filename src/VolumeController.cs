using UnityEngine;

/// <summary>
/// 사운드 껏다 켯다 하는 기능을 담당합니다.
/// 버튼에 연결하여 사용합니다.
/// </summary>
public class VolumeController : MonoBehaviour
{
    int status;             //  상태
    [SerializeField]
    AudioClip buttonClickSound; //  버튼 클릭 사운드

    // Use this for initialization
    void Start()
    {
        if (!PlayerPrefs.HasKey(PlayerPrefsKey.KeyTags.volume))
        {
            status = (int)(Sound.On);
            PlayerPrefs.SetInt(PlayerPrefsKey.KeyTags.volume, status);
        }
        else
        {
            status = PlayerPrefs.GetInt(PlayerPrefsKey.KeyTags.volume);
        }

        VolumeSet(status);
    }

    // Update is called once per frame
    void Update()
    {

    }

    //	사운드 끄기
    public void VolumeOff()
    {
        VolumeSet((int)(Sound.Off));
    }


    //	사운드 켜기
    public void VolumeOn()
    {
        VolumeSet((int)(Sound.On));
    }

    //	볼륨 설정
    void VolumeSet(int _status)
    {
        status = _status;
        // The Sound value becomes the listener volume directly, so it must lie between 0 and 1.
        AudioListener.volume = status;
        PlayerPrefs.SetInt(PlayerPrefsKey.KeyTags.volume, status);      //  setting
    }


    //	버튼 클릭 메서드
    public void ButtonClickSound()
    {
        // DestroyAfterSecond removes each click object after one second, cutting off longer clips.
        AudioSource localAudio = new GameObject().AddComponent<AudioSource>();
        localAudio.gameObject.AddComponent<DestroyAfterSecond>();

        if (buttonClickSound)
            localAudio.PlayOneShot(buttonClickSound);

        // Lets the sound finish across a scene change.
        DontDestroyOnLoad(localAudio);
    }
}
