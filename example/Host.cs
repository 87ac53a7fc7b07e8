// Plays Unity's part: builds each scene the code loads, runs the frames in real time, takes typed
// commands and prints what the screen shows (the scene's name, and each text when it changes).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Host drives the engine frame by frame and turns typed command lines into input. The constructor
/// resets the engine and installs a scene builder that announces each scene before building it.
/// Each Frame sleeps to keep a 1/30-second pace, steps the engine, and then reports the arrow's
/// choice and any changed texts. Execute dispatches to Type, Click, Press or Run. The arrow and
/// text reports compare against the fields arrowAt and shown, which carry over between frames.
/// </summary>
public class Host
{
    public const float FrameTime = 1f / 30f;
    readonly TextWriter output;
    /// <summary>
    /// Holds the text last seen for each Text component. A new component showing an empty string is
    /// recorded but not printed.
    /// </summary>
    readonly Dictionary<Text, string> shown = new Dictionary<Text, string>();
    readonly Stopwatch clock = Stopwatch.StartNew();

    public Host(TextWriter output)
    {
        this.output = output;
        Engine.Reset();
        Engine.SceneBuilder = name =>
        {
            output.WriteLine("== " + name);
            Scenes.Build(name);
        };
    }

    public void Load(string scene) => SceneManager.LoadScene(scene);

    /// <summary>One frame, held to real time.</summary>
    public void Frame()
    {
        // Waits out the rest of the 33.3 ms frame. If the last frame took 10 ms, this sleeps 23
        // ms. A slower frame gets no sleep, so the game slows down rather than skipping frames.
        double wait = FrameTime * 1000 - clock.Elapsed.TotalMilliseconds;
        if (wait > 0) Thread.Sleep((int)wait);
        // Restarting after the sleep means the next wait counts from this frame's start.
        clock.Restart();
        Engine.Step(FrameTime);
        ShowArrow();
        foreach (Text t in Engine.SceneComponents<Text>())
        {
            if (shown.TryGetValue(t, out string before) && before == t.text) continue;
            shown[t] = t.text;
            if (!string.IsNullOrEmpty(t.text)) output.WriteLine(t.name + ": " + t.text);
        }
    }

    string arrowAt;

    /// <summary>The choice that the GUIArrow stands beside: the button whose lower-left corner it is on.</summary>
    void ShowArrow()
    {
        Image arrow = Engine.SceneComponents<Image>().FirstOrDefault(i => i.name == "GUIArrow");
        // The corner is the position minus half the scaled size. For a button at (100,50), sized
        // 200x40 at scale 1, that gives (0,30). The arrow must be within 0.01 of it.
        string at = arrow == null ? null : Engine.SceneComponents<Button>()
            .Where(b => b.transform is RectTransform r && Vector3.Distance(arrow.transform.position,
                r.position - new Vector3(r.sizeDelta.x * r.lossyScale.x, r.sizeDelta.y * r.lossyScale.y, 0) / 2) < 0.01f)
            .Select(b => b.GetComponentInChildren<Text>()?.text).FirstOrDefault();
        // Only a move onto a new button prints. Moving off to no button prints nothing, but it
        // clears arrowAt, so landing on the same button again prints it again.
        if (at != arrowAt && at != null) output.WriteLine("> " + at);
        arrowAt = at;
    }

    public void Run(float seconds)
    {
        // One second gives about 30 frames. Float accumulation can add one more.
        for (float t = 0; t < seconds; t += FrameTime) Frame();
    }

    public bool RunUntil(Func<bool> done, float seconds = 10f)
    {
        for (float t = 0; t < seconds; t += FrameTime)
        {
            // Checked before each frame, so a condition that already holds returns true without
            // running a frame.
            if (done()) return true;
            Frame();
        }
        return done();
    }

    static bool Named(Component c, string name) => string.Equals(c.name, name, StringComparison.OrdinalIgnoreCase);

    public bool Type(string field, string text)
    {
        InputField input = Engine.SceneComponents<InputField>().FirstOrDefault(f => Named(f, field));
        if (input == null) return false;
        input.text = text;
        return true;
    }

    /// <summary>Clicks a shown button, found by its name or its caption, as Unity's event system would.</summary>
    public bool Click(string name)
    {
        List<Button> buttons = Engine.SceneComponents<Button>().ToList();
        // A match on the object's name wins over a match on the caption.
        Button button = buttons.FirstOrDefault(b => Named(b, name))
            ?? buttons.FirstOrDefault(b => string.Equals(b.GetComponentInChildren<Text>()?.text, name, StringComparison.OrdinalIgnoreCase));
        if (button == null || !button.enabled || !button.interactable) return false;
        button.onClick.Invoke();
        return true;
    }

    public bool Press(string key)
    {
        if (!Enum.TryParse(key, true, out KeyCode code)) return false;
        Input.PressKey(code);
        return true;
    }

    /// <summary>type FIELD TEXT | click BUTTON | press KEY | wait SECONDS | quit. False on quit.</summary>
    public bool Execute(string line)
    {
        // The line is split into at most three words, so "type Name ada lovelace" types "ada
        // lovelace". The commands click and press use the whole remainder instead.
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        string rest = line.Trim().Substring(words[0].Length).Trim();
        bool ok = true;
        switch (words[0].ToLowerInvariant())
        {
            case "type": ok = words.Length > 1 && Type(words[1], words.Length > 2 ? words[2] : ""); break;
            case "click": ok = Click(rest); break;
            case "press": ok = Press(rest); break;
            // The invariant culture makes "0.5" parse the same on every locale.
            case "wait": Run(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)); break;
            case "quit": return false;
            default: ok = false; break;
        }
        // A failed command is echoed and the session still continues.
        if (!ok) output.WriteLine("? " + line.Trim());
        return true;
    }
}
