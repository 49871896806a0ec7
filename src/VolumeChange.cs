/*
 * Toggles sound through the VolumeController on the same object and swaps the button sprite; index
 * holds the state the next Change call applies.
 */
using UnityEngine;

public class VolumeChange : MonoBehaviour {

    public Sprite[] texture;
    UnityEngine.UI.Image image;
    int index;

    public VolumeController mVolumeController;

    // Use this for initialization
    void Start()
    {
        mVolumeController = GetComponent<VolumeController>();

        index = PlayerPrefs.GetInt(PlayerPrefsKey.KeyTags.volume, (int)(Sound.On));

        image = GetComponent<UnityEngine.UI.Image>();

        Change();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Change()
    {
        // index is flipped after applying, and the sprite comes from that flipped value, so
        // texture needs entries at both Sound values.
        if (index == (int)(Sound.Off))
        {
            mVolumeController.VolumeOff();
            index = (int)(Sound.On);
        }
        else
        {
            mVolumeController.VolumeOn();
            index = (int)(Sound.Off);
        }

        image.sprite = texture[index];
    }
}
