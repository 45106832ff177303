// The start: sets up the session, the native host stand-in and the service, registers the scenes
// and runs the frame loop, reading typed commands from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    public static int Main(string[] args)
    {
        var session = new Dictionary<string, string>();
        string scene = "Piso1";
        // Arguments are read as pairs such as "--u_id 7 --scene Venue100". Leading dashes are
        // stripped, "scene" picks the first scene and every other key goes into the session, with
        // a later duplicate replacing an earlier one. An unpaired last argument is skipped.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            string key = args[i].TrimStart('-');
            if (key == "scene") scene = args[i + 1]; else session[key] = args[i + 1];
        }
        Start(session, scene);
        EngineHost.Step();
        Console.WriteLine("scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + " - type 'help' for commands");
        string line;
        // The loop stops on a quit request from the host, at end of input or on "quit". A failing
        // command only prints "? " and its message, so one bad line does not end the session.
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit") break;
            try { Run(line); }
            catch (Exception e) { Console.WriteLine("? " + e.Message); }
        }
        Console.WriteLine("end");
        return 0;
    }

    /// <summary>Starts the service named by http_proxy, the host with the session and the first scene.</summary>
    public static void Start(IDictionary<string, string> session, string scene)
    {
        string proxy = Environment.GetEnvironmentVariable("http_proxy");
        if (!string.IsNullOrEmpty(proxy) && new Uri(proxy).Host == "127.0.0.1" && !ServiceStarted)
        {
            ServiceStub.ServiceHost.Start(new Uri(proxy).Port);
            ServiceStarted = true;
        }
        NativeHost.Install(System.IO.Path.Combine(AppContext.BaseDirectory, "session.json"), session, typeof(SceneController).Assembly);
        // Both lat and lon must be given to replace the default fix. They are parsed with the
        // invariant culture, so "4.65" reads the same on any locale.
        if (session.TryGetValue("lat", out string lat) && session.TryGetValue("lon", out string lon))
            Input.location.SetFix(float.Parse(lat, CultureInfo.InvariantCulture), float.Parse(lon, CultureInfo.InvariantCulture));
        else
            Input.location.SetFix(4.6500f, -74.0500f);
        // Scenes are registered before the first load so the scene name can be resolved.
        Scenes.RegisterAll();
        EngineHost.LoadFirstScene(scene);
    }
    static bool ServiceStarted;

    /// <summary>One typed command.</summary>
    public static void Run(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        // For "click  btn_back " the words are ["click", "btn_back"] and rest is "btn_back". Rest
        // keeps inner spaces, which "say" and "qr" need.
        string rest = words.Length > 1 ? line.Trim().Substring(words[0].Length).Trim() : string.Empty;
        // A missing word throws IndexOutOfRangeException and bad text throws FormatException;
        // Main's loop prints both.
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        switch (words[0])
        {
            // Everything after the method name is joined back with single spaces to form the
            // message argument.
            case "send": EngineHost.UnitySendMessage(words[1], words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : string.Empty); EngineHost.Step(); break;
            case "click": Click(rest); EngineHost.Step(); break;
            case "type": Find(words[1]).GetComponent<InputField>().text = string.Join(" ", words.Skip(2)); EngineHost.Step(); break;
            // This only stores the text on NativeHost; no frame is stepped here.
            case "say": NativeHost.SpeechInput = rest; break;
            case "touch": Touches.Tap(new Vector2(Number(1), Number(2))); break;
            // The frame count defaults to 10 when it is not given.
            case "drag": Touches.Drag(new Vector2(Number(1), Number(2)), new Vector2(Number(3), Number(4)), words.Length > 5 ? int.Parse(words[5]) : 10); break;
            case "pinch": Touches.Pinch(Number(1), words.Length > 2 ? int.Parse(words[2]) : 10); break;
            case "twist": Touches.Twist(Number(1), words.Length > 2 ? int.Parse(words[2]) : 10); break;
            // "on" or "off" only toggles the user's permission. Any other first word is read as
            // the latitude, with the next word as the longitude.
            case "gps": if (words[1] == "on" || words[1] == "off") Input.location.isEnabledByUser = words[1] == "on"; else Input.location.SetFix(Number(1), Number(2)); break;
            case "qr": Scenes.QrImage(rest); break;
            case "where": Console.WriteLine(rest + " " + Find(rest).transform.position + " " + Find(rest).transform.eulerAngles); break;
            case "uidrag": Scenes.UiDrag(Find(words[1]), new Vector2(Number(2), Number(3))); EngineHost.Step(); break;
            // True and magnetic heading are set to the same value.
            case "compass": Input.compass.trueHeading = Input.compass.magneticHeading = Number(1); break;
            case "back": Input.PressKey(KeyCode.Escape); EngineHost.Step(); break;
            case "frames": EngineHost.RunFrames(int.Parse(words[1])); break;
            case "wait": EngineHost.RunSeconds(Number(1)); break;
            case "screen": Console.Write(Screen()); break;
            case "help": Console.WriteLine("send OBJ METHOD [ARG] | click NAME | type FIELD TEXT | say TEXT | touch X Y | drag X1 Y1 X2 Y2 [FRAMES] | pinch DELTA [FRAMES] | twist DEG [FRAMES] | gps LAT LON | gps on/off | qr TEXT | where NAME | compass DEG | uidrag NAME DX DY | back | frames N | wait SECONDS | screen | quit"); break;
            default: Console.WriteLine("? unknown command " + words[0]); break;
        }
    }

    static GameObject Find(string name) => GameObject.Find(name) ?? throw new InvalidOperationException("no active object " + name);

    static void Click(string name)
    {
        // onClick.Invoke calls the listeners directly, whatever the button's interactable state.
        Button button = Find(name).GetComponent<Button>() ?? throw new InvalidOperationException(name + " is not a button");
        button.onClick.Invoke();
    }

    /// <summary>What the screen shows: the scene, the active texts, fields and buttons under a canvas, and the texts in the world.</summary>
    public static string Screen()
    {
        var s = new System.Text.StringBuilder("scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "\n");
        // UI texts count only under a Canvas and outside an InputField. A field's own text appears
        // once, on its <field> line, instead.
        foreach (Text t in Object.FindObjectsOfType<Text>())
            if (!string.IsNullOrEmpty(t.text) && t.GetComponentInParent<InputField>() == null && t.GetComponentInParent<Canvas>() != null) s.Append("  [" + t.name + "] " + t.text + "\n");
        // A TextMesh is listed unless its MeshRenderer is present and disabled. With no renderer
        // the ?. yields null, which is not false, so the text is shown. Newlines become spaces to
        // keep one line per entry.
        foreach (TextMesh t in Object.FindObjectsOfType<TextMesh>())
            if (!string.IsNullOrEmpty(t.text) && t.GetComponent<MeshRenderer>()?.enabled != false) s.Append("  {" + t.name + "} " + t.text.Replace("\n", " ") + "\n");
        foreach (InputField f in Object.FindObjectsOfType<InputField>().Where(f => f.GetComponentInParent<Canvas>() != null)) s.Append("  <" + f.name + "> " + f.text + "\n");
        string buttons = string.Join(", ", Object.FindObjectsOfType<Button>().Where(b => b.GetComponentInParent<Canvas>() != null).Select(b => b.name));
        // The buttons line is left out when no button exists under a canvas.
        if (buttons.Length > 0) s.Append("  buttons: " + buttons + "\n");
        return s.ToString();
    }
}
