// The host's part: starts the game and turns typed lines into frames, keys, pointer moves, actions,
// button clicks and slider drags, as the engine would feed them; `show` prints the screen.
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        Scenes.Start();
        Console.WriteLine("Commands: wait S, press KEY, hold KEY, release KEY, mouse X Y, move X Y, dodge, click OBJECT METHOD, slide OBJECT VALUE, show");
        string line;
        while (!Application.HasQuit && (line = Console.ReadLine()) != null)
        {
            Run(line);
        }
        if (Application.HasQuit) Console.WriteLine("The game has quit.");
    }

    private static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    public static void Run(string line)
    {
        string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (word.Length == 0) return;
        try
        {
            switch (word[0])
            {
                case "wait": Engine.Run(Number(word[1])); return;
                case "press": Input.Press(Key(word[1])); Engine.RunFrame(); return;
                case "hold": Input.Hold(Key(word[1])); return;
                case "release": Input.Release(Key(word[1])); return;
                case "mouse": Input.mousePosition = new Vector3(Number(word[1]), Number(word[2])); return;
                case "move": PlayerMovement()?.Move(new InputAction.CallbackContext(new Vector2(Number(word[1]), Number(word[2])), true)); return;
                case "dodge": PlayerMovement()?.Dodge(new InputAction.CallbackContext(null, true)); return;
                case "click": Active(word[1])?.SendMessage(word[2]); return;
                case "slide": Active(word[1])?.GetComponent<Slider>().value = Number(word[2]); return;
                case "show": Show(); return;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException || e is NullReferenceException)
        {
            Console.WriteLine($"Can't read '{line}': {e.Message}");
            return;
        }
        Console.WriteLine($"Unknown command '{word[0]}'.");
    }

    private static KeyCode Key(string name) => Enum.Parse<KeyCode>(name, true);

    private static GameObject Active(string name)
    {
        GameObject go = GameObject.Find(name);
        if (go == null) Console.WriteLine($"No active object named '{name}'.");
        return go;
    }

    private static PlayerMovement PlayerMovement()
    {
        PlayerMovement movement = GameObject.FindGameObjectWithTag("Player")?.GetComponent<PlayerMovement>();
        if (movement == null) Console.WriteLine("There is no player to move.");
        return movement;
    }

    private static void Show()
    {
        string mixer = "";
        foreach (string parameter in new[] { "masterVolume", "musicVolume", "uiSfxVolume", "sfxVolume" })
        {
            if (Scenes.Mixer.GetFloat(parameter, out float decibels)) mixer += $", {parameter} {decibels:F1} dB";
        }
        Console.WriteLine($"[{SceneManager.GetActiveScene().name}] time {Time.time:F2}s, time scale {Time.timeScale}{mixer}");
        foreach (GameObject root in Engine.Roots) Show(root, 0);
    }

    private static void Show(GameObject go, int depth)
    {
        if (!go.activeInHierarchy) return;
        Vector3 p = go.transform.position;
        string line = $"{new string(' ', depth * 2)}{go.name} ({p.x:F1}, {p.y:F1})";
        foreach (Component c in go.GetComponents<Component>())
        {
            line += c switch
            {
                TextMeshProUGUI t => $" \"{t.text}\"",
                Image i => (i.type == Image.Type.Filled ? $" fill {i.fillAmount:F2}" : "") + (i.sprite != null ? $" {i.sprite.name}" : ""),
                Slider s => $" value {s.value:F2}",
                RawImage r => $" uv {r.uvRect.position}",
                AudioSource a => (a.isPlaying ? $" plays {a.clip.name}" : "") + (a.lastOneShot != null ? $" one-shot {a.lastOneShot.name}" : ""),
                Enemy e => $" {e.currentState}, health {e.health}",
                ParticleSystem ps when ps.isPlaying => " particles playing",
                Animator an when an.lastTrigger != null => $" {an.lastTrigger}",
                _ => ""
            };
        }
        Console.WriteLine(line);
        for (int i = 0; i < go.transform.childCount; i++) Show(go.transform.GetChild(i).gameObject, depth + 1);
    }
}
