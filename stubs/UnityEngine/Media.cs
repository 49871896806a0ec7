// Part of the stand-in for the Unity engine: Sprite, audio (a device: nothing sounds) and Camera (a pinhole projection; drawing is the renderer's).
using System;

namespace UnityEngine;

public class Sprite : Object
{
    public Sprite() { }
}

public class AudioClip : Object
{
    public float length { get; private set; }
    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
        new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
}

// Plays nothing; isPlaying follows Play and Stop, and a non-looping clip's length in game time.
public sealed class AudioSource : Behaviour
{
    bool m_Playing;
    double m_Start;

    public AudioClip clip { get; set; }
    public bool loop { get; set; }
    public float volume { get; set; } = 1f;
    public bool isPlaying => m_Playing && clip != null && (loop || Runtime.time - m_Start < clip.length);
    public void Play() { m_Playing = true; m_Start = Runtime.time; }
    public void Stop() => m_Playing = false;
    public void PlayOneShot(AudioClip clip) { }
}

public static class AudioListener
{
    public static float volume { get; set; } = 1f;
}

public sealed class Camera : Behaviour
{
    public float fieldOfView { get; set; } = 60f;

    // The first active, enabled camera tagged MainCamera, in creation order.
    public static Camera main
    {
        get
        {
            foreach (GameObject go in Runtime.objects)
                if (!go.destroyed && go.activeInHierarchy && go.tag == "MainCamera")
                    foreach (Component c in go.components)
                        if (c is Camera cam && cam.enabled) return cam;
            return null;
        }
    }

    // x, y in pixels from the bottom left, z the depth in front of the camera.
    public Vector3 WorldToScreenPoint(Vector3 position)
    {
        Vector3 p = transform.InverseTransformPoint(position);
        float f = Screen.height / 2f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
        float z = Math.Abs(p.z) < 1e-6f ? 1e-6f : p.z;
        return new Vector3(Screen.width / 2f + p.x * f / z, Screen.height / 2f + p.y * f / z, p.z);
    }
}
