// The Unity player's part: loads the main scene (MainScene.txt beside this file, or the scene file named as its
// argument, e.g. host/SceneMaker.txt) as Unity loads the first scene,
// runs frames, and takes typed commands from standard input, one a line (see README.md). It sets nothing that
// the game's own code sets.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static class Program
{
    static int s_reported;

    static void Main(string[] args)
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        StandIn.loadPlaceholder(File.ReadAllText(Path.Combine(StandIn.projectRoot, args.Length > 0 ? args[0] : "host/MainScene.txt")));
        StandIn.frames(2);
        report();
        string line;
        while (!StandIn.quitRequested && (line = Console.ReadLine()) != null)
        {
            string[] a = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0 || a[0].StartsWith("#")) continue;
            if (a[0] == "quit") break;
            try { run(a); }
            catch (Exception e)
            {
                // What the input's handlers throw, which Unity's event system would log.
                Console.Error.WriteLine("Exception: " + e);
                StandIn.exceptions.Add(e);
            }
            report();
        }
        StandIn.quit();
        report();
    }

    static void run(string[] a)
    {
        string arg = a.Length > 1 ? a[1] : "";
        switch (a[0])
        {
            case "frames": StandIn.frames(int.Parse(arg)); return;
            case "wait": // in real time, so that replies from the network come in meanwhile
                var clock = System.Diagnostics.Stopwatch.StartNew();
                int count = (int)Math.Ceiling(float.Parse(arg, CultureInfo.InvariantCulture) / StandIn.frameTime);
                for (int i = 1; i <= count; i++)
                {
                    StandIn.frame();
                    System.Threading.Thread.Sleep(Math.Max(0, (int)(i * StandIn.frameTime * 1000 - clock.ElapsedMilliseconds)));
                }
                return;
            case "key": StandIn.pressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); break;
            case "tap": StandIn.touch(new Vector2(float.Parse(arg, CultureInfo.InvariantCulture), float.Parse(a[2], CultureInfo.InvariantCulture))); break;
            case "screen": screen(); return;
            case "click":
            case "type":
            case "slide":
                GameObject go = StandIn.findActive(arg);
                if (go == null) { Console.WriteLine("no active object " + arg); return; }
                if (a[0] == "click") { if (!PointerInput.click(go)) Console.WriteLine("nothing took the click on " + StandIn.pathOf(go)); break; }
                if (a[0] == "slide") { if (go.GetComponent<Slider>() is Slider s) s.value = float.Parse(a[2], CultureInfo.InvariantCulture); else Console.WriteLine("no Slider on " + StandIn.pathOf(go)); break; } // as a drag sets it
                InputField field = go.GetComponent<InputField>();
                if (field == null) { Console.WriteLine("no InputField on " + StandIn.pathOf(go)); return; }
                field.TypeText(a.Length > 2 ? a[2] : "");
                field.EndEdit();
                break;
            default: Console.WriteLine("unknown command " + a[0]); return;
        }
        StandIn.frame(); // the frame that sees the input
    }

    // Every active, non-empty Text and Slider value with its path, then every active clickable object, then every
    // active world collider with the screen point that taps it.
    static void screen()
    {
        var all = StandIn.allObjects().Where(g => g.activeInHierarchy).ToList();
        foreach (GameObject g in all)
        {
            foreach (Text t in g.GetComponents<Text>())
                if (t.enabled && t.text.Length > 0) Console.WriteLine("text  " + StandIn.pathOf(g) + ": " + t.text.Replace("\n", "\\n"));
            foreach (Slider s in g.GetComponents<Slider>()) Console.WriteLine("value " + StandIn.pathOf(g) + ": " + s.value.ToString("0.###", CultureInfo.InvariantCulture));
        }
        foreach (GameObject g in all.Where(PointerInput.isClickable)) Console.WriteLine("click " + StandIn.pathOf(g));
        foreach (GameObject g in all.Where(g => g.GetComponent<BoxCollider2D>() is BoxCollider2D c && c.enabled && Camera.main != null))
        {
            Vector3 p = Camera.main.WorldToScreenPoint(g.transform.position);
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "world {0} ({1:0} {2:0})", StandIn.pathOf(g), p.x, p.y));
        }
    }

    // A line for each exception since the last command (their traces were printed as they were thrown).
    static void report()
    {
        for (; s_reported < StandIn.exceptions.Count; s_reported++)
            Console.Error.WriteLine("! exception: " + StandIn.exceptions[s_reported].GetType().Name + ": " + StandIn.exceptions[s_reported].Message);
    }
}
