// Stand-in for the native Android/iOS app that embeds the tour: answers the Android classes and the
// iOS "__Internal" functions with the session values, and prints toasts, speech and returns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.Json;
using UnityEngine;

public static class NativeHost
{
    const string Library = "libunityhost.so";

    /// <summary>The text the user "says" when speech recognition runs.</summary>
    public static string SpeechInput = string.Empty;
    public static readonly Dictionary<string, string> Settings = new Dictionary<string, string>();

    delegate void SendFn(string obj, string method, string arg);
    delegate IntPtr ValueFn(string key);
    static readonly SendFn send = EngineHost.UnitySendMessage;
    static readonly ValueFn value = key => Marshal.StringToCoTaskMemUTF8(key == "speech_text" ? SpeechInput : Get(key));
    static readonly HashSet<Assembly> resolved = new HashSet<Assembly>();

    [DllImport("__Internal")]
    static extern void host_set_callbacks(SendFn send, ValueFn value);

    /// <summary>Loads the session (settings file, then overrides) and registers the Android classes and the iOS library for the project's assembly.</summary>
    public static void Install(string settingsPath, IDictionary<string, string> overrides, Assembly project)
    {
        Settings.Clear();
        if (settingsPath != null)
            foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(settingsPath))) Settings[pair.Key] = pair.Value;
        if (overrides != null)
            foreach (var pair in overrides) Settings[pair.Key] = pair.Value;

        AndroidJavaObject activity = AndroidJavaObject.FromHandler(Activity);
        AndroidJavaObject.RegisterClass("com.unity3d.player.UnityPlayer", (member, args) => member == "get:currentActivity" ? activity : Other("UnityPlayer", member));
        AndroidJavaObject.RegisterClass("com.lantedex.unity.UnityPlayerActivity", PlayerActivity);
        AndroidJavaObject speech = null;
        AndroidJavaObject.RegisterClass("com.lantedex.unity.SpeechToText", (member, args) =>
        {
            if (member == "instance") return speech ??= AndroidJavaObject.FromHandler((m, a) => Other("SpeechToText", m));
            if (member == "startSpeech") EngineHost.UnitySendMessage("SceneController", "u_get_speech_text", SpeechInput);
            return member == "setContext" || member == "startSpeech" ? null : Other("SpeechToText", member);
        });

        UseLibrary(typeof(NativeHost).Assembly);
        UseLibrary(project);
        host_set_callbacks(send, value);
    }

    static string Get(string key) => Settings.TryGetValue(key, out string v) ? v : string.Empty;

    static void UseLibrary(Assembly assembly)
    {
        if (!resolved.Add(assembly)) return;
        string path = Path.Combine(Path.GetDirectoryName(typeof(NativeHost).Assembly.Location), Library);
        // Unity on iOS binds "__Internal" imports to functions linked into the app binary. This
        // resolver instead loads libunityhost.so from this assembly's folder, and IntPtr.Zero for
        // any other name leaves it to the runtime's default lookup.
        NativeLibrary.SetDllImportResolver(assembly, (name, asm, search) => name == "__Internal" ? NativeLibrary.Load(path) : IntPtr.Zero);
    }

    static object PlayerActivity(string member, object[] args)
    {
        if (member.StartsWith("get_"))
        {
            EngineHost.UnitySendMessage("SceneController", "u_" + member, Get(member.Substring(4)));
            return null;
        }
        switch (member)
        {
            case "make_toast": Console.WriteLine("[toast] " + args[0]); return null;
            case "textToSpeech": Console.WriteLine("[speech] " + args[0]); return null;
            case "ReturnToMainActivity":
            case "getMyPrizes":
                Console.WriteLine("[host] " + member);
                EngineHost.QuitRequested = true;
                return null;
        }
        return Other("UnityPlayerActivity", member);
    }

    static object Activity(string member, object[] args)
    {
        // Android's runOnUiThread posts the runnable to the UI thread unless it is called from
        // that thread, but this stub runs it at once on the calling thread.
        if (member == "runOnUiThread") ((AndroidJavaRunnable)args[0])();
        else Other("currentActivity", member);
        return null;
    }

    static object Other(string owner, string member)
    {
        Console.WriteLine("[host] " + owner + "." + member);
        return null;
    }
}
