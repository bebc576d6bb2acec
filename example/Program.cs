// The start: plays the game as Unity's player would on a phone, one typed command a line (see README.md).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        // The PlayerPrefs file is the first command-line argument, or PlayerPrefs.txt next to the
        // executable when no argument is given.
        Scenes.Start(args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PlayerPrefs.txt"));
        string line;
        // Reading stops at the end of input, so a piped command file ends the session as well as
        // an explicit quit.
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines whose first word starts with '#' are skipped without being
            // echoed.
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            // Each command is echoed with a "> " prefix so the output reads as a transcript of
            // commands and their results.
            Console.WriteLine("> " + line.Trim());
            if (words[0] == "quit") return;
            // Only format, index and argument errors are caught. A missing word such as "wait"
            // with no seconds raises IndexOutOfRangeException and prints "? ..." rather than
            // ending the program; any other exception ends it.
            try { Run(words); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                Console.WriteLine("? " + e.Message);
            }
        }
    }

    /// <summary>
    /// The single finger used by every touch command. Swipe moves it 200 units up from here.
    /// </summary>
    static readonly Vector2 Finger = new Vector2(540, 960);

    public static void Run(string[] words)
    {
        switch (words[0])
        {
            // The invariant culture makes "0.5" parse the same on any machine locale.
            case "wait": Engine.Run(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)); break;
            case "tap": Gesture(Finger); break;
            case "swipe": Gesture(Finger + new Vector2(0, 200)); break;
            case "hold":
                Engine.Touch(TouchPhase.Began, Finger);
                // Hold is a Began frame, ten frames that each report a Stationary touch at the
                // same point, then Ended with one more frame.
                for (int i = 0; i < 10; i++) { Engine.Frame(); Engine.Touch(TouchPhase.Stationary, Finger); }
                Engine.Touch(TouchPhase.Ended, Finger);
                Engine.Frame();
                break;
            case "key":
                // Only escape and ctrl are mapped. Any other key name throws through the nested
                // conditional and reaches the "? " handler in Main.
                Engine.PressKey(words[1] == "escape" ? KeyCode.Escape : words[1] == "ctrl" ? KeyCode.LeftControl : throw new ArgumentException("keys: escape, ctrl"));
                Engine.Frame();
                break;
            // One frame runs after the call so that its effects are processed before the next
            // command.
            case "press": Press(words[1], words[2], words.Length > 3 ? words[3] : null); Engine.Frame(); break;
            case "drag": Drag(words[1], float.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture)); break;
            case "show": Console.Write(Scenes.Show()); break;
            default: throw new ArgumentException("commands: wait SECONDS, tap, hold, swipe, key escape|ctrl, press OBJECT METHOD [ARG], drag OBJECT DX, show, quit");
        }
    }

    /// <summary>A finger goes down, moves to the given point if it is elsewhere, and lifts.</summary>
    static void Gesture(Vector2 to)
    {
        Engine.Touch(TouchPhase.Began, Finger);
        Engine.Frame();
        // A tap passes Finger itself, so no Moved phase occurs and the gesture takes two frames. A
        // swipe adds a Moved frame for three in all.
        if (to.x != Finger.x || to.y != Finger.y) { Engine.Touch(TouchPhase.Moved, to); Engine.Frame(); }
        Engine.Touch(TouchPhase.Ended, to);
        Engine.Frame();
    }

    /// <summary>What a UI button or an animation event does: calls a public method of the named object's scripts, unless the button that calls it is disabled or hidden.</summary>
    public static void Press(string objectName, string methodName, string arg)
    {
        GameObject target = GameObject.Find(objectName) ?? throw new ArgumentException("no active object " + objectName);
        // Pairs with no registered buttons are pressed freely. For a registered pair, at least one
        // of its buttons must still exist, be interactable and be active in the hierarchy. The
        // list is resolved from the found object, so a ribbon copy is checked against its own Gift
        // button.
        if (Scenes.Buttons.TryGetValue((objectName, methodName), out var buttons) && !buttons(target).Any(b => b && b.interactable && b.gameObject.activeInHierarchy))
            throw new ArgumentException("the button that calls " + methodName + " is disabled or hidden");
        // GetComponentsInChildren also returns scripts on descendants; the filter keeps only those
        // on the target itself.
        foreach (MonoBehaviour script in target.GetComponentsInChildren<MonoBehaviour>().Where(s => s.gameObject == target))
        {
            // Only the argument count must match: none when no ARG is given, one otherwise. The
            // first matching public method, in script order, wins.
            MethodInfo method = script.GetType().GetMethods().FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == (arg == null ? 0 : 1));
            if (method == null) continue;
            // An integer-looking argument is passed as an int only when the parameter is int. For
            // example, "3" reaches an int parameter as 3 and a string parameter as "3".
            object[] parameters = arg == null ? null : new[] { int.TryParse(arg, out int n) && method.GetParameters()[0].ParameterType == typeof(int) ? (object)n : arg };
            // An exception thrown by the called method is logged through Debug.LogException and
            // does not abort the command.
            try { method.Invoke(script, parameters); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return;
        }
        // Reached only when no script on the object has a method with that name and argument
        // count.
        throw new ArgumentException(objectName + " has no " + methodName);
    }

    /// <summary>What a scroll view does to a carousel: drag start, the content moves over a few frames, drag end.</summary>
    public static void Drag(string content, float dx)
    {
        // An unknown content name is answered with the list of carousel contents the loaded scenes
        // have registered.
        if (!Scenes.ScrollViews.TryGetValue(content, out var handlers)) throw new ArgumentException("scroll views: " + string.Join(", ", Scenes.ScrollViews.Keys));
        RectTransform rect = (GameObject.Find(content) ?? throw new ArgumentException("no active object " + content)).GetComponent<RectTransform>();
        // Start handler, ten frames of motion, then the end handler. Each frame shifts the content
        // by a tenth of dx, so dx -300 moves it 30 units left per frame.
        handlers.start();
        for (int i = 0; i < 10; i++)
        {
            rect.anchoredPosition += new Vector2(dx / 10, 0);
            Engine.Frame();
        }
        handlers.end();
        // Half a second of game time passes after the drag ends, before the next command is read.
        Engine.Run(0.5f);
    }
}
