// The engine's part: it loads the game's scene, runs the frame loop on simulated time and takes
// typed commands, one a line (README.md lists them). The tests drive the game through it too.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Turns each typed line into one engine step: Command parses it, Tap calls a component method the
/// way a button click would, and Look prints the UI tree.
/// </summary>
public static class Game
{
    public static void Start()
    {
        // The builder is registered as build index 0 before the load that uses that index; the
        // clock then moves on by one frame time before any command is read.
        Engine.Register(0, Scene.Build);
        Engine.LoadScene(0);
        Engine.Run(Engine.FrameTime);
    }

    /// <summary>Runs one typed command; false once the game should end.</summary>
    public static bool Command(string line)
    {
        // Runs of spaces collapse, so a blank line gives no words, FirstOrDefault gives null and
        // nothing happens. "tap GameController upgradeStat 1" gives the words tap, GameController,
        // upgradeStat and 1.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case null:
                break;
            case "tap" when words.Length >= 3:
                // Words past the third are joined with single spaces into one argument, so "tap a
                // b x  y" passes "x y".
                Tap(words[1], words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : null);
                break;
            case "wait" when words.Length == 2:
                // Read with the invariant culture, so "0.5" means half a second whatever the
                // machine's locale.
                Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            // Enum.TryParse is case-sensitive here, so an unknown or miscased key name falls
            // through to the help text; a known key is pressed and one frame is run after it.
            case "key" when words.Length == 2 && Enum.TryParse(words[1], out KeyCode key):
                Engine.Press(key);
                Engine.Run(Engine.FrameTime);
                break;
            // look takes at most one object name; more words fall through to the help text.
            case "look" when words.Length <= 2:
                Console.Write(Look(words.ElementAtOrDefault(1)));
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("commands: tap <object> <method> [argument] | wait <seconds> | key <KeyCode> | look | quit");
                break;
        }
        // After any command, a quit requested through Engine also makes this false and ends the
        // loop in Program.
        return !Engine.QuitRequested;
    }

    /// <summary>What a button's click does: calls that public method on the object's component.</summary>
    public static void Tap(string objectName, string method, string argument = null)
    {
        // The key is "object method argument" with the trailing space trimmed when there is no
        // argument, so "gdprPanel setGDPR" maps to gdprPlayBtn; while that button is not
        // interactable nothing is called.
        if (Scene.Buttons.TryGetValue($"{objectName} {method} {argument}".TrimEnd(), out string button) &&
            !Find(button).GetComponent<Button>().interactable)
        {
            Console.WriteLine($"{button} is locked");
            return;
        }
        GameObject target = Find(objectName);
        // Components are tried in order; the first whose type has a public instance method of that
        // name, with one parameter when an argument was given and none otherwise, wins. A missing
        // object leaves info null and reaches the message below.
        MethodInfo info = target?.GetComponents<MonoBehaviour>()
            .Select(c => c.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance))
            .FirstOrDefault(m => m != null && m.GetParameters().Length == (argument == null ? 0 : 1));
        if (info == null)
        {
            Console.WriteLine($"nothing to tap: {objectName} {method}");
            return;
        }
        // Only the MethodInfo was kept above, so the component is picked again by the method's
        // declaring type.
        object component = target.GetComponents<MonoBehaviour>().First(c => info.DeclaringType.IsInstanceOfType(c));
        // The single argument is converted to the parameter's type, so "1" becomes 1 for an int
        // parameter.
        object[] args = argument == null ? null : new[] { Convert(argument, info.GetParameters()[0].ParameterType) };
        try
        {
            // Reflection wraps what the method throws in TargetInvocationException; the inner
            // exception is printed and the command loop goes on.
            info.Invoke(component, args);
        }
        catch (TargetInvocationException e)
        {
            Console.WriteLine("Error: Exception in " + method + ": " + e.InnerException);
        }
    }

    /// <summary>
    /// What the screen shows: the active panels, their texts, bars and buttons; or one object, shown
    /// or hidden, with its position and its shown children.
    /// </summary>
    public static string Look(string objectName = null)
    {
        var screen = new StringBuilder();
        // With no name the walk starts at the active object named Canvas; with a name, Find also
        // reaches hidden objects.
        GameObject target = objectName == null ? GameObject.Find("Canvas") : Find(objectName);
        if (target == null)
        {
            return $"nothing named {objectName}\n";
        }
        if (objectName != null)
        {
            screen.AppendLine($"{target.name} ({(target.activeInHierarchy ? "shown" : "hidden")}) at {target.transform.position}");
        }
        // A named object's own line comes first, so its children start one level in.
        Describe(target.transform, objectName == null ? 0 : 1, screen);
        return screen.ToString();
    }

    /// <summary>An object by name, inactive ones too; an active one first.</summary>
    public static GameObject Find(string name) =>
        Engine.Objects.Where(o => o.name == name).OrderByDescending(o => o.activeInHierarchy).FirstOrDefault();

    /// <summary>
    /// GameObject parameters are looked up by name, strings pass as typed, and other types go
    /// through ChangeType with the invariant culture, so "2.5" becomes 2.5f for a float.
    /// </summary>
    private static object Convert(string argument, Type type)
    {
        if (type == typeof(GameObject))
        {
            return Find(argument);
        }
        return type == typeof(string) ? argument : System.Convert.ChangeType(argument, type, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Writes one line per child, two spaces of indent per depth, then recurses into that child.
    /// </summary>
    private static void Describe(Transform parent, int depth, StringBuilder screen)
    {
        foreach (Transform t in parent)
        {
            // activeSelf rather than activeInHierarchy is checked, so under a hidden object named
            // to look its shown children are still listed, while a child switched off hides its
            // whole subtree.
            if (!t.gameObject.activeSelf)
            {
                continue;
            }
            screen.Append(' ', depth * 2).Append(t.name);
            TextMeshProUGUI text = t.GetComponent<TextMeshProUGUI>();
            Slider slider = t.GetComponent<Slider>();
            Image image = t.GetComponent<Image>();
            Button button = t.GetComponent<Button>();
            // Each component found adds its part: a slider at 0.5 prints "levelBar [0.50]" and a
            // locked button ends in " <locked>".
            screen.Append(text ? ": " + text.text : "")
                .Append(slider ? $" [{slider.value:0.00}]" : "")
                .Append(image ? $" (fill {image.fillAmount:0.00})" : "")
                .Append(button ? (button.interactable ? " <can press>" : " <locked>") : "")
                .AppendLine();
            Describe(t, depth + 1, screen);
        }
    }
}
