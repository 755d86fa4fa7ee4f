using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Host
{
    // One run of the game: builds the assets, registers the scenes, loads StartScene and carries
    // out the player's commands, running frames of a fixed step.
    public class Session
    {
        public const float FrameStep = 1f / 30f;
        // Game time that passes after each action, so that scene loads and tweens settle.
        public const float SettleTime = 0.5f;
        public const float TapSettleTime = 0.1f;
        // 0.3 s: the squad screen starts a drag after 0.2 s on the same object.
        public const int DragHoldFrames = 9;

        public bool Ended { get; private set; }

        public Session()
        {
            Engine.Reset();
            Assets.Build();
            Scenes.Register();
            Engine.LoadFirst("StartScene");
            Run(SettleTime);
        }

        public void Run(float seconds)
        {
            Engine.Run(seconds, FrameStep);
        }

        public string Execute(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return "";
            try
            {
                switch (words[0])
                {
                    case "show": return Show();
                    case "click": return Click(line.Trim().Substring(5).Trim());
                    case "tap": Tap(new Vector3(Number(words[1]), Number(words[2]), 0)); return "";
                    case "cell": return Cell(int.Parse(words[1]), int.Parse(words[2]));
                    case "drag":
                        Drag(new Vector3(Number(words[1]), Number(words[2]), 0), new Vector3(Number(words[3]), Number(words[4]), 0));
                        return "";
                    case "key": return Key(words[1]);
                    case "wait": Run(Number(words[1])); return "";
                    case "quit": Ended = true; return "";
                }
            }
            catch (IndexOutOfRangeException)
            {
                return "missing argument: " + line + "\n";
            }
            catch (FormatException)
            {
                return "not a number: " + line + "\n";
            }
            return "unknown command: " + words[0] + "\n";
        }

        static float Number(string word)
        {
            return float.Parse(word, CultureInfo.InvariantCulture);
        }

        // The scene's name, then each active label with its path; in a battle also the battle.
        public string Show()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("scene: ").Append(Application.loadedLevelName).Append('\n');
            foreach (GameObject go in Engine.AllActiveObjects())
            {
                UILabel label = go.GetComponent<UILabel>();
                if (label != null && label.enabled && !string.IsNullOrEmpty(label.text))
                    sb.Append(PathOf(go)).Append(": ").Append(label.text.Replace("\n", " / ")).Append('\n');
            }
            BattleView.Append(sb);
            AchivementsBuilder.Append(sb);
            return sb.ToString();
        }

        public static string PathOf(GameObject go)
        {
            string path = go.name;
            for (Transform t = go.transform.parent; t != null; t = t.parent)
                path = t.name + "/" + path;
            return path;
        }

        // The active object of that name or path; one that takes taps comes first.
        public static GameObject Find(string name)
        {
            GameObject found = null;
            foreach (GameObject go in Engine.AllActiveObjects())
            {
                if (go.name != name && !PathOf(go).EndsWith("/" + name) && PathOf(go) != name)
                    continue;
                Collider col = go.GetComponent<Collider>();
                if (col != null && col.enabled)
                    return go;
                if (found == null)
                    found = go;
            }
            return found;
        }

        string Click(string name)
        {
            GameObject go = Find(name);
            if (go == null)
                return "no active object named " + name + "\n";
            Collider col = go.GetComponent<Collider>();
            if (col == null || !col.enabled)
                return name + " takes no taps\n";
            UICamera.Tap(go);
            Run(SettleTime);
            return "";
        }

        // A tap: touch and mouse down for one frame, up the next. The short settle after it lets
        // two taps make a double tap.
        public void Tap(Vector3 pos)
        {
            Frame(pos, TouchPhase.Began, true);
            Frame(pos, TouchPhase.Ended, false);
            Run(TapSettleTime);
        }

        // Press, hold as a finger does before it drags, move, release.
        public void Drag(Vector3 from, Vector3 to)
        {
            const int steps = 10;
            Frame(from, TouchPhase.Began, true);
            for (int i = 0; i < DragHoldFrames; i++)
                Frame(from, TouchPhase.Stationary, true);
            for (int i = 1; i <= steps; i++)
                Frame(Vector3.Lerp(from, to, (float)i / steps), TouchPhase.Moved, true);
            Frame(to, TouchPhase.Ended, false);
            Run(SettleTime);
        }

        static void Frame(Vector3 pos, TouchPhase phase, bool down)
        {
            pos.z = 0;
            Input.SetTouches(new Touch(0, pos, phase));
            Input.SetMouse(pos, down);
            Engine.Step(FrameStep);
        }

        string Cell(int i, int j)
        {
            Vector3? pos = BattleView.CellScreenPoint(i, j);
            if (pos == null)
                return "no map in this scene\n";
            Tap(pos.Value);
            Run(SettleTime - TapSettleTime);
            return "";
        }

        string Key(string name)
        {
            KeyCode key;
            if (!Enum.TryParse(name, out key))
                return "unknown key: " + name + "\n";
            Input.PressKey(key);
            Engine.Step(FrameStep);
            Run(SettleTime);
            return "";
        }
    }
}
