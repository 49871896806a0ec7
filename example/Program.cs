using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Starts the game at build index 0 and reads typed commands, one a line: click NAME, press NAME,
/// release NAME, wait SECONDS, show, quit. The end of the input quits too.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        Host.Start();
        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            Execute(line.Trim());
        }
    }

    public static void Execute(string line)
    {
        int space = line.IndexOf(' ');
        string command = space < 0 ? line : line.Substring(0, space);
        string argument = space < 0 ? "" : line.Substring(space + 1).Trim();
        float seconds;
        switch (command)
        {
            case "":
                return;
            case "click":
            case "press":
            case "release":
                if (Host.Find(argument) == null)
                {
                    Console.WriteLine("no active object named '" + argument + "'");
                    return;
                }
                Console.WriteLine(command + " " + argument);
                if (command == "click") Host.Click(argument);
                else if (command == "press") Host.Press(argument);
                else Host.Release(argument);
                // A few frames let the click's scene load or change show.
                Host.Run(0.1f);
                return;
            case "wait":
                if (float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) && seconds >= 0) Host.Run(seconds);
                else Console.WriteLine("wait needs a number of seconds");
                return;
            case "show":
                Show();
                return;
            case "quit":
                Application.Quit();
                return;
            default:
                Console.WriteLine("unknown command '" + command + "': click, press, release NAME; wait SECONDS; show; quit");
                return;
        }
    }

    /// <summary>
    /// Prints what the screen shows and the speakers play: the scene, the active texts, images and
    /// buttons, the sound sources and the camera.
    /// </summary>
    static void Show()
    {
        Console.WriteLine("scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + ", time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + ", volume " + AudioListener.volume);
        foreach (GameObject gameObject in Host.Objects)
        {
            if (!gameObject.activeInHierarchy) continue;
            Text text = gameObject.GetComponent<Text>();
            Image image = gameObject.GetComponent<Image>();
            Camera camera = gameObject.GetComponent<Camera>();
            string[] playing = gameObject.GetComponentsInChildren<AudioSource>().Where(audio => audio.isPlaying).Select(audio => audio.clip.name).ToArray();
            string sprite = image != null && image.sprite != null ? " [" + image.sprite.name + "]" : "";
            if (text != null) Console.WriteLine("  text " + gameObject.name + ": " + text.text.Replace("\n", "\\n"));
            if (gameObject.GetComponent<Button>() != null) Console.WriteLine("  button " + gameObject.name + sprite);
            else if (image != null && image.type == Image.Type.Filled) Console.WriteLine("  image " + gameObject.name + ": " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) + sprite);
            else if (image != null) Console.WriteLine("  image " + gameObject.name + sprite + " at " + gameObject.transform.localPosition);
            if (gameObject.GetComponent<AudioSource>() != null) Console.WriteLine("  sound " + gameObject.name + ": " + (playing.Length > 0 ? string.Join(", ", playing) : "silent"));
            if (camera != null)
            {
                BWEffect effect = gameObject.GetComponent<BWEffect>();
                Console.WriteLine("  camera " + gameObject.name + " at " + gameObject.transform.position + (effect != null ? ", black and white " + effect.intensity.ToString("0.00", CultureInfo.InvariantCulture) : ""));
            }
        }
    }
}
