// Typed commands that play the part of the player's fingers and eyes, run between frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Commands
{
    /// <summary>
    /// Set only by quit and cleared by Setup, so whatever feeds lines to Execute can see that quit
    /// ran.
    /// </summary>
    public static bool Quitting { get; private set; }

    /// <summary>When set (the interactive start), wait paces its frames at 60 a second, so replies from the servers arrive in time.</summary>
    public static bool RealTime;

    /// <summary>
    /// GOLF_PREFS applies only when it is set and non-empty; the two URL variables fall back to
    /// local defaults only when unset, since ?? keeps an empty string.
    /// </summary>
    public static void Setup()
    {
        EngineHost.RegisterScene(GameMaster.SCENE_HOME, HomeScene.Build);
        EngineHost.RegisterScene(GameMaster.SCENE_LEVEL_SELECT, LevelSelectScene.Build);
        EngineHost.RegisterScene(GameMaster.SCENE_GAME, GameScene.Build);
        EngineHost.RegisterScene("spin", SpinScene.Build);
        string prefs = Environment.GetEnvironmentVariable("GOLF_PREFS");
        if (!string.IsNullOrEmpty(prefs)) PlayerPrefs.FilePath = prefs;
        HighScoreService.apiUrl = Environment.GetEnvironmentVariable("GOLF_SCORE_URL") ?? "http://127.0.0.1:5080";
        Analytics.url = Environment.GetEnvironmentVariable("GOLF_ANALYTICS_URL") ?? "http://127.0.0.1:5080/collect";
        Quitting = false;
    }

    /// <summary>
    /// Dispatches on the first word and returns whatever the command wrote; a known word with the
    /// wrong argument count fails its guard and gets the usage message.
    /// </summary>
    public static string Execute(string line)
    {
        var output = new StringWriter();
        string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        try
        {
            switch (words[0])
            {
                // "tap Play 2" takes the second match; "tap Play x" fails TryParse in the guard
                // and gets the usage message, not the number error.
                case "tap" when words.Length == 2 || words.Length == 3 && int.TryParse(words[2], out _): Tap(words[1], words.Length == 3 ? int.Parse(words[2]) : 1, output); break;
                // The text comes from the raw line so inner spaces survive: "type Name hello
                // world" enters "hello  world", and "type Name" alone enters an empty string.
                case "type" when words.Length >= 2: Type(words[1], Regex.Match(line, @"^\s*\S+\s+\S+ ?(.*)$").Groups[1].Value, output); break;
                case "slide" when words.Length == 3: Slide(words[1], Number(words[2]), output); break;
                case "drag" when words.Length == 5: Drag(new Vector2(Number(words[1]), Number(words[2])), new Vector2(Number(words[3]), Number(words[4]))); break;
                case "pinch" when words.Length == 3: Pinch(Number(words[1]), Number(words[2])); break;
                case "twist" when words.Length == 2: Twist(Number(words[1])); break;
                case "wait" when words.Length == 2: Wait(Number(words[1])); break;
                case "show" when words.Length == 1: Show(output); break;
                case "quit" when words.Length == 1: EngineHost.Quit(); Quitting = true; break;
                default: output.WriteLine("unknown command: " + line.Trim() + " (tap NAME [N], type NAME TEXT, slide NAME VALUE, drag X1 Y1 X2 Y2, pinch D1 D2, twist DEGREES, wait SECONDS, show, quit)"); break;
            }
        }
        catch (FormatException)
        {
            output.WriteLine("not a number in: " + line.Trim());
        }
        return output.ToString();
    }

    /// <summary>
    /// Invariant culture parses "0.5" the same under any locale.
    /// </summary>
    static float Number(string word) => float.Parse(word, NumberStyles.Float, CultureInfo.InvariantCulture);

    /// <summary>
    /// Matches the exact GameObject name, on screen and, for Selectables, interactable, then takes
    /// the index-th match counting from 1 in FindObjectsOfType order; too few matches or an index
    /// below 1 give null.
    /// </summary>
    static T Active<T>(string name, int index = 1) where T : Component =>
        UnityEngine.Object.FindObjectsOfType<T>().Where(c => c.name == name && OnScreen(c) && (!(c is Selectable s) || s.interactable)).ElementAtOrDefault(index - 1);

    /// <summary>
    /// Without RealTime the whole span goes to EngineHost.Run; otherwise wait 0.5 steps 30 frames,
    /// and zero or negative seconds step none.
    /// </summary>
    static void Wait(float seconds)
    {
        if (!RealTime) { EngineHost.Run(seconds); return; }
        var clock = System.Diagnostics.Stopwatch.StartNew();
        for (int frame = 1; frame <= Mathf.RoundToInt(seconds * 60); frame++)
        {
            EngineHost.Step();
            // Frame 3 is due at 50 ms, so with 38 ms elapsed it sleeps 12; late frames skip their
            // sleep and run back to back until the clock is caught up.
            int ahead = (int)(frame * 1000 / 60.0 - clock.ElapsedMilliseconds);
            if (ahead > 0) System.Threading.Thread.Sleep(ahead);
        }
    }

    /// <summary>
    /// Any EventTrigger gets pointer-down then pointer-up, onClick is invoked directly with no
    /// raycast, and one step lets the handlers' effects appear.
    /// </summary>
    static void Tap(string name, int index, TextWriter output)
    {
        Button button = Active<Button>(name, index);
        if (button == null) { output.WriteLine(index == 1 ? $"no active button \"{name}\"" : $"no active button \"{name}\" number {index}"); return; }
        var pointer = new PointerEventData(EventSystem.current);
        EventTrigger trigger = button.GetComponent<EventTrigger>();
        if (trigger != null) trigger.OnPointerDown(pointer);
        if (trigger != null) trigger.OnPointerUp(pointer);
        button.onClick.Invoke();
        EngineHost.Step();
    }

    static void Type(string name, string text, TextWriter output)
    {
        // Type takes no index, so the first match always gets the text.
        InputField input = Active<InputField>(name);
        if (input == null) { output.WriteLine($"no active input \"{name}\""); return; }
        input.text = text;
        EngineHost.Step();
    }

    static void Slide(string name, float value, TextWriter output)
    {
        Slider slider = Active<Slider>(name);
        if (slider == null) { output.WriteLine($"no active slider \"{name}\""); return; }
        // The Slider applies its own minimum and maximum to this value.
        slider.value = value;
        EngineHost.Step();
    }

    static Touch Finger(int id, Vector2 position, Vector2 delta, TouchPhase phase) =>
        new Touch { fingerId = id, position = position, deltaPosition = delta, phase = phase, tapCount = 1 };

    /// <summary>One finger; with no UI geometry, a drag while a list is open on screen also scrolls that list.</summary>
    static void Drag(Vector2 from, Vector2 to)
    {
        // Only the first on-screen ScrollRect gets drag events; with none, the null-conditional
        // calls below skip it.
        ScrollRect list = UnityEngine.Object.FindObjectsOfType<ScrollRect>().FirstOrDefault(OnScreen);
        var pointer = new PointerEventData(EventSystem.current);
        // Three held frames at the start point, Began then Stationary twice, before any movement.
        for (int i = 0; i < 3; i++)
        {
            Input.SetTouches(Finger(0, from, Vector2.zero, i == 0 ? TouchPhase.Began : TouchPhase.Stationary));
            Input.SetMouse(true, from);
            EngineHost.Step();
        }
        Vector2 previous = from;
        list?.OnBeginDrag(pointer);
        // From (0, 0) to (600, 0) the finger visits x = 100, 200 ... 600, each with a delta of
        // 100, which OnDrag also receives.
        for (int i = 1; i <= 6; i++)
        {
            Vector2 position = Vector2.Lerp(from, to, i / 6f);
            Input.SetTouches(Finger(0, position, position - previous, TouchPhase.Moved));
            Input.SetMouse(true, position);
            pointer.delta = position - previous;
            list?.OnDrag(pointer);
            previous = position;
            EngineHost.Step();
        }
        // Two still frames keep the release out of the frame with the last movement.
        for (int i = 0; i < 2; i++)
        {
            Input.SetTouches(Finger(0, to, Vector2.zero, TouchPhase.Stationary));
            EngineHost.Step();
        }
        list?.OnEndDrag(pointer);
        Input.SetTouches(Finger(0, to, Vector2.zero, TouchPhase.Ended));
        Input.SetMouse(false, to);
        EngineHost.Step();
        // Clearing the touches leaves no finger down for the next command; a drag takes 12 steps
        // in all.
        Input.SetTouches();
        Input.SetMouse(false, to);
    }

    /// <summary>Two fingers about the screen centre, from (distance, angle) to (distance2, angle2) over 6 frames, then lifted.</summary>
    static void TwoFingers(float distance, float angle, float distance2, float angle2)
    {
        Vector2 center = new Vector2(Screen.width / 2f, Screen.height / 2f);
        // The fingers sit opposite each other, so distance is their gap: 400 at 0 degrees puts
        // them 200 pixels either side of centre.
        Vector2 Offset(float d, float a) => new Vector2(Mathf.Cos(a * Mathf.Deg2Rad), Mathf.Sin(a * Mathf.Deg2Rad)) * (d / 2);
        Vector2 a0 = center - Offset(distance, angle), b0 = center + Offset(distance, angle);
        Input.SetTouches(Finger(0, a0, Vector2.zero, TouchPhase.Began), Finger(1, b0, Vector2.zero, TouchPhase.Began));
        EngineHost.Step();
        for (int i = 1; i <= 6; i++)
        {
            Vector2 offset = Offset(Mathf.Lerp(distance, distance2, i / 6f), Mathf.Lerp(angle, angle2, i / 6f));
            Vector2 a = center - offset, b = center + offset;
            // Deltas are measured from the previous frame's positions, which the tuple assignment
            // carries forward.
            Input.SetTouches(Finger(0, a, a - a0, TouchPhase.Moved), Finger(1, b, b - b0, TouchPhase.Moved));
            (a0, b0) = (a, b);
            EngineHost.Step();
        }
        Input.SetTouches(Finger(0, a0, Vector2.zero, TouchPhase.Ended), Finger(1, b0, Vector2.zero, TouchPhase.Ended));
        EngineHost.Step();
        Input.SetTouches();
    }

    static void Pinch(float from, float to) => TwoFingers(from, 0, to, 0);

    /// <summary>
    /// The gap stays at 400 pixels; twist 90 ends with the fingers one above the other, and with
    /// screen y pointing up, positive degrees turn counterclockwise.
    /// </summary>
    static void Twist(float degrees) => TwoFingers(400, 0, 400, degrees);

    static void Show(TextWriter output)
    {
        output.WriteLine("scene: " + EngineHost.ActiveScene);
        // UI Text must be enabled and on screen, while TextMesh skips those checks; both are
        // dropped when blank or at alpha 0.05 or less, and line breaks are flattened to keep one
        // output line per text.
        var texts = UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled && OnScreen(t)).Select(t => (t.name, t.text, t.color))
            .Concat(UnityEngine.Object.FindObjectsOfType<TextMesh>().Select(t => (t.name, t.text, t.color)));
        foreach (var (name, text, color) in texts)
            if (text.Trim().Length > 0 && color.a > 0.05f)
                output.WriteLine(name + ": " + text.Replace("\r", "").Replace('\n', ' '));
        output.WriteLine("buttons: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.interactable && OnScreen(b)).Select(b => b.name)));

        // GameScene.Build puts the main camera in this field; without it or a Ball, the output
        // ends after the buttons.
        Camera camera = TouchController.instance != null ? TouchController.instance.gameCamera : null;
        Ball ball = UnityEngine.Object.FindObjectOfType<Ball>();
        if (camera == null || ball == null) return;
        output.WriteLine("ball: " + ScreenPoint(camera, ball.transform.position));
        // The last CourseParent found is used, and its first child collider on the Hole layer
        // marks the hole.
        CourseParent course = UnityEngine.Object.FindObjectsOfType<CourseParent>().LastOrDefault();
        Collider hole = course == null ? null : course.GetComponentsInChildren<Collider>().FirstOrDefault(c => c.gameObject.layer == Layers.Hole);
        if (hole != null) output.WriteLine("hole: " + ScreenPoint(camera, hole.transform.position));
    }

    /// <summary>Whether a UI element's rect reaches into the screen (the canvas is centred on the screen).</summary>
    static bool OnScreen(Component element)
    {
        RectTransform rectTransform = element.GetComponent<RectTransform>();
        // Without a RectTransform an element always counts as on screen.
        if (rectTransform == null) return true;
        Vector3 center = rectTransform.position;
        Rect rect = rectTransform.rect;
        // On a 1080-wide screen a 200-wide element at x = 600 reaches in to 500 < 540 and counts;
        // at x = 700 its edge is at 600 and it does not.
        return Mathf.Abs(center.x) - rect.width / 2 < Screen.width / 2f && Mathf.Abs(center.y) - rect.height / 2 < Screen.height / 2f;
    }

    static string ScreenPoint(Camera camera, Vector3 world)
    {
        Vector3 p = camera.WorldToScreenPoint(world);
        return Mathf.RoundToInt(p.x) + " " + Mathf.RoundToInt(p.y);
    }
}
