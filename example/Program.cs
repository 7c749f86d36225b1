// The host program: starts the server stand-in, loads the scene, runs frames at 60 a second and takes commands on standard input.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SnakeBalls;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    private const float Frame = 1f / 60f;
    private static Vector3 _finger = new Vector3(375f, 300f, 0f);

    public static void Main(string[] args)
    {
        string data = null, server = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--data") data = args[i + 1];
            if (args[i] == "--server") server = args[i + 1];
        }
        // GAME_CENTER=off: the player is signed out of the sign-in service, so signing in fails.
        Social.SignInSucceeds = Environment.GetEnvironmentVariable("GAME_CENTER") != "off";
        if (server == null) server = StartServer();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", server);
        Application.SetDataPath(data ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "snake-" + Guid.NewGuid().ToString("N")));
        Scene.Build();
        Run(1f);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var parts = line.Trim().Split(' ', 2);
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "wait":
                    Run(float.Parse(arg, CultureInfo.InvariantCulture));
                    break;
                case "drag":
                    if (!Input.GetMouseButton(0))
                    {
                        Input.SetMouse(_finger, true);
                        Run(Frame);
                    }
                    _finger.x += float.Parse(arg, CultureInfo.InvariantCulture);
                    Input.SetMouse(_finger, true);
                    Run(Frame);
                    break;
                case "release":
                    Input.SetMouse(_finger, false);
                    Run(Frame);
                    break;
                case "click":
                    var target = Find(arg);
                    Console.WriteLine(target != null && PointerInput.Click(target) ? "clicked " + arg : "nothing to click at " + arg);
                    Run(Frame);
                    break;
                case "screen":
                    Console.Write(Screen());
                    break;
                case "quit":
                    Engine.SendQuit();
                    return;
                case "":
                    break;
                default:
                    Console.WriteLine("commands: wait S, drag DX, release, click PATH, screen, quit");
                    break;
            }
            Console.Out.Flush();
        }
    }

    // Runs frames of 1/60 s for that long, at 60 a second.
    private static void Run(float seconds)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        int frames = (int)Math.Round(seconds / Frame);
        for (int i = 1; i <= frames; i++)
        {
            Engine.Step(Frame);
            int ahead = (int)(i * Frame * 1000f - clock.ElapsedMilliseconds);
            if (ahead > 0) Thread.Sleep(ahead);
        }
    }

    // Starts the server stand-in in this process on a free loopback port and returns its address.
    public static string StartServer()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        new Thread(() => GameServer.Main(new[] { port.ToString() })) { IsBackground = true }.Start();
        // Waits for the port to listen; a connection made while HttpListener.Start runs can crash it.
        for (int i = 0; i < 100; i++)
        {
            if (Array.Exists(IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners(), e => e.Port == port)) break;
            Thread.Sleep(50);
        }
        return "http://127.0.0.1:" + port + "/";
    }

    // The renderer's stand-in: the open dialogs with their visible texts and buttons, and the game's numbers.
    public static string Screen()
    {
        var sb = new StringBuilder();
        var canvas = GameObject.Find("UI_Canvas");
        foreach (Transform dialog in canvas.transform)
        {
            if (!dialog.gameObject.activeInHierarchy) continue;
            sb.Append("[").Append(dialog.name).Append("]");
            foreach (var text in dialog.GetComponentsInChildren<Text>())
            {
                if (!string.IsNullOrEmpty(text.text)) sb.Append(" ").Append(text.name).Append("=\"").Append(text.text).Append("\"");
            }
            foreach (var bar in dialog.GetComponentsInChildren<UIProgressBar>()) sb.Append(" ").Append(bar.name).Append("=").Append(Mathf.RoundToInt(bar.progress * 100f)).Append("%");
            // The challenge banner is an image: shown while it is below the place it is parked at.
            var tip = dialog.GetComponent<Scripts.UI.UIGameplaying>()?.challengeCompletedTipRectTransform;
            if (tip != null && tip.anchoredPosition.y < tip.rect.height) sb.Append(" challengeCompletedTip");
            foreach (var toggle in dialog.GetComponentsInChildren<Toggle>()) sb.Append(" ").Append(toggle.name).Append(toggle.isOn ? "=on" : "=off");
            sb.AppendLine();
            var buttons = dialog.GetComponentsInChildren<Button>();
            if (buttons.Length > 0)
            {
                sb.Append("  buttons:");
                foreach (var b in buttons) sb.Append(" ").Append(Path(b.transform));
                sb.AppendLine();
            }
        }
        var game = GameManager.GetInstance();
        sb.Append("score ").Append(GameManager.score).Append(", snake ").Append(BallSnake.Instance.BallCount)
            .Append(", coins ").Append(game.TotalCoin).Append(", running ").Append(GameManager.isGameStart).AppendLine();
        sb.Append("skin ").Append(SkinManager.Instance.SelectedSkinId).Append(", ball ").Append(BallSkin()).AppendLine();
        var sound = SoundManager.GetInstance();
        sb.Append("effects ").Append(sound._effectSource.mute ? "muted" : "on").Append(", music ").Append(sound._bgmSource.mute ? "muted" : "on").AppendLine();
        if (BallSnake.Instance.BallCount > 0 && game.CurrentCameraType == CameraType.NORMAL) sb.AppendLine(Track(BallSnake.Instance.MainBall.transform.position));
        return sb.ToString();
    }

    // The track just ahead of the head, nearest row first, lanes x = -2..2: a block's count (* for a star), +food, | a wall.
    private static string Track(Vector3 head)
    {
        var rows = new System.Collections.Generic.SortedDictionary<int, string[]>();
        void Put(Transform t, string text, float dx)
        {
            int row = Mathf.FloorToInt(t.position.z), lane = Mathf.RoundToInt(t.position.x - dx) + 2;
            if (row < Mathf.FloorToInt(head.z) || row > head.z + 3 || lane < 0 || lane > 4) return;
            if (!rows.TryGetValue(row, out var cells)) rows[row] = cells = new[] { " .", " .", " .", " .", " ." };
            cells[lane] = dx == 0 ? text.PadLeft(2) : cells[lane] + text;
        }
        foreach (var b in BlockFactory.Instance.blocksRoot.GetComponentsInChildren<Block>()) Put(b.transform, (b.furyBlock ? "*" : "") + b.blockValue.text, 0);
        foreach (var f in BallItemFactory.Instance.ballItemsRoot.GetComponentsInChildren<BallItem>()) Put(f.transform, "+" + f.Value, 0);
        foreach (var w in BarFactory.Instance.barsRoot.GetComponentsInChildren<Bar>()) Put(w.transform, "|", 0.5f);
        var sb = new StringBuilder("head x ").Append(head.x.ToString("0.0", CultureInfo.InvariantCulture)).Append(", ahead:");
        foreach (var r in rows) sb.Append(" z").Append(r.Key).Append(" [").Append(string.Join(" ", r.Value)).Append("]");
        return sb.ToString();
    }

    // The main ball's texture or colour, as its renderer holds it.
    private static string BallSkin()
    {
        if (BallSnake.Instance.Balls.Count == 0) return "-";
        var block = BallSnake.Instance.MainBall._sphere.GetComponent<MeshRenderer>().propertyBlock;
        if (block == null) return "-";
        if (block.GetTexture("_MainTex") != null) return block.GetTexture("_MainTex").name;
        var c = block.GetColor("_Color");
        return string.Format("#{0:X2}{1:X2}{2:X2}", (int)Math.Round(c.r * 255), (int)Math.Round(c.g * 255), (int)Math.Round(c.b * 255));
    }

    // PATH#N: the Nth active object at PATH, where a list repeats names.
    private static GameObject Find(string path)
    {
        int hash = path.LastIndexOf('#');
        if (hash < 0) return GameObject.Find(path);
        string prefix = path.Substring(0, hash);
        var root = GameObject.Find(prefix.Split('/')[0]);
        int n = int.Parse(path.Substring(hash + 1));
        foreach (var t in root == null ? new Transform[0] : root.GetComponentsInChildren<Transform>())
        {
            if (Path(t) == prefix && --n == 0) return t.gameObject;
        }
        return null;
    }

    private static string Path(Transform t)
    {
        return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
    }
}
