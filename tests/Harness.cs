using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the program as the README does: service on a free local port named by http_proxy, host, first scene.</summary>
public static class Harness
{
    static Harness()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
    }

    /// <summary>A fresh world and data folder, then the start with the session values given as key, value pairs.</summary>
    public static void Start(params string[] session) => StartScene("Piso1", session);

    public static void StartScene(string scene, params string[] session)
    {
        EngineHost.Reset();
        // The code's static events outlive a scene, as in the app; a test starts without the last test's listeners.
        foreach (Type t in new[] { typeof(DelegateManager), typeof(ErrorManager) })
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "vt-tests-" + Guid.NewGuid().ToString("N"));
        var values = new Dictionary<string, string>();
        for (int i = 0; i + 1 < session.Length; i += 2) values[session[i]] = session[i + 1];
        Program.Start(values, scene);
    }

    /// <summary>Runs frames until the condition holds or the game-time limit passes.</summary>
    public static bool RunUntil(Func<bool> done, float seconds = 30)
    {
        for (int i = 0; i < seconds * 30 && !done(); i++) EngineHost.Step();
        return done();
    }

    public static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    /// <summary>Lines the host printed (toasts, speech, returns) while the action ran.</summary>
    public static string Printed(Action action)
    {
        TextWriter old = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        try { action(); } finally { Console.SetOut(old); }
        return writer.ToString();
    }
}
