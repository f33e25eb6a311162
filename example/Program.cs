// The host's frame loop: boots the first scene and steps frames at the game's target frame rate
// until Application.Quit or the seconds given (default 3), then prints the active scene's name.
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 3f;
        Layout.Register();
        SceneManager.LoadScene(0);
        Host.Run(seconds);
        System.Console.WriteLine(SceneManager.GetActiveScene().name);
    }
}
