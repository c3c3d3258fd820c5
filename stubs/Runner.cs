// Stand-in of the engine's host (the program's Main): boots the game through its own start, runs frames
// with the keys read from standard input, one line at a time, and prints the screen as text. The tests
// drive the same runner.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Runner
    {
        // what the engine printed since boot: warnings, errors and screenshot paths
        public static readonly StringBuilder Log = new StringBuilder();

        public static void Main()
        {
            Boot();
            string line, shown = Shown();
            Console.Write(Stamp(shown));
            while ((line = Console.ReadLine()) != null)
            {
                bool running = Play(line);
                if (Shown() is var now && now != shown) Console.Write(Stamp(shown = now));
                if (!running) break;
            }
        }

        // clears the world and time, then calls the game's [RuntimeInitializeOnLoadMethod] methods
        public static void Boot()
        {
            Object.all.Clear();
            Time.time = 0f;
            Application.quit = false;
            Random.rng = new System.Random(1);
            Keyboard.current = new Keyboard();
            Log.Clear();
            foreach (var t in typeof(Runner).Assembly.GetTypes())
                foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))) m.Invoke(null, null);
        }

        // one input line: the keys held and xN frames to hold them (default 1); false once the game quits
        public static bool Play(string line)
        {
            var held = new HashSet<string>();
            int frames = 1;
            foreach (var word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                if (Regex.IsMatch(word, @"^x\d+$")) frames = int.Parse(word.Substring(1));
                else held.Add(word.ToLowerInvariant());
            for (int i = 0; i < frames && !Application.quit; i++)
            {
                foreach (var k in Keyboard.current.keys)
                {
                    k.Value.isPressed = held.Contains(k.Key);
                    k.Value.wasPressedThisFrame = i == 0 && k.Value.isPressed;
                }
                Frame();
            }
            foreach (var k in Keyboard.current.keys.Values) k.isPressed = k.wasPressedThisFrame = false;
            return !Application.quit;
        }

        static void Frame()
        {
            Time.time += Time.deltaTime;
            Object.all.RemoveAll(c => !c.Live);
            var now = Object.all.ToArray();
            foreach (var b in Running(now).Where(b => !b.started)) { b.started = true; b.Call("Start"); }
            foreach (var b in Running(now)) b.Call("FixedUpdate");
            foreach (var rb in now.OfType<Rigidbody2D>().Where(rb => rb.OnStage))
                rb.transform.position += (Vector3)(rb.linearVelocity * Time.fixedDeltaTime);
            foreach (var b in Running(now)) b.Call("Update");
            foreach (var b in Running(now)) b.Call("LateUpdate");
        }

        // checked as each one's turn comes, so what a behaviour destroys earlier in the frame is skipped
        static IEnumerable<MonoBehaviour> Running(Component[] now) =>
            now.OfType<MonoBehaviour>().Where(b => b.OnStage && b.enabled);

        // the time, then what Shown gives
        public static string Screen() => Stamp(Shown());
        static string Stamp(string shown) => $"-- {Time.time:0.00}s  {shown}\n";

        // the camera's position, then every UI Text on screen, in the order made
        static string Shown()
        {
            var sb = new StringBuilder($"camera {(Vector2)(Camera.main?.transform.position ?? default)}\n");
            foreach (var t in Object.FindObjectsOfType<Text>())
                if (t.color.a > 0f && t.enabled && t.text != "")
                    sb.AppendLine(t.supportRichText ? Regex.Replace(t.text, "<[^>]*>", "") : t.text);
            return sb.ToString();
        }

        internal static void Print(string s) { Console.WriteLine(s); Log.AppendLine(s); }
    }
}
