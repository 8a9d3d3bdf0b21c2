// The example host: plays the Unity player for the game - the timed input script (clicks, drags, pinches, keys)
// fed to the engine stand-in's Input frame by frame, as a player's mouse, fingers and keys would give it.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class InputScript {
    // One scripted gesture: from its start it says, frame by frame, which fingers are down where and which keys are held.
    public abstract class Gesture {
        public float m_time;
        public string m_text;
        // Fills the frame's fingers and keys; frame counts from 0 at the gesture's start. False once it is over.
        public abstract bool Apply(int frame, Dictionary<int, Vector2> fingers, HashSet<KeyCode> keys);
    }

    // Press, hold for a couple of frames, release: at a screen point or at the collider centre of a named object.
    public class Click : Gesture {
        public Vector2 m_pos;
        public string m_target;

        public override bool Apply(int frame, Dictionary<int, Vector2> fingers, HashSet<KeyCode> keys) {
            if (frame == 0 && m_target != null) {
                Vector2? pos = ScreenPointOf(m_target);
                if (pos == null) {
                    Console.WriteLine("[Host] click: no active object with a collider named '" + m_target + "'");
                    return false;
                }
                m_pos = pos.Value;
                Console.WriteLine("[Host] click " + m_target + " at (" + m_pos.x.ToString("0") + ", " + m_pos.y.ToString("0") + ")");
            }
            if (frame < 3) {
                fingers[0] = m_pos;
            }
            return frame < 3;
        }
    }

    // Press at the start point, move to the end point over some frames, release there.
    public class Drag : Gesture {
        public Vector2 m_from;
        public Vector2 m_to;
        public int m_frames = 15;

        public override bool Apply(int frame, Dictionary<int, Vector2> fingers, HashSet<KeyCode> keys) {
            if (frame > m_frames + 1) {
                return false;
            }
            fingers[0] = Vector2.Lerp(m_from, m_to, Mathf.Clamp01((frame - 1) / (float)m_frames));
            return true;
        }
    }

    // Two fingers about a centre, their distance going from one value to another (touch screens only).
    public class Pinch : Gesture {
        public Vector2 m_centre;
        public float m_from;
        public float m_to;
        public int m_frames = 15;

        public override bool Apply(int frame, Dictionary<int, Vector2> fingers, HashSet<KeyCode> keys) {
            if (frame > m_frames + 1) {
                return false;
            }
            float half = 0.5f * Mathf.Lerp(m_from, m_to, Mathf.Clamp01((frame - 1) / (float)m_frames));
            fingers[0] = m_centre - new Vector2(half, 0f);
            fingers[1] = m_centre + new Vector2(half, 0f);
            return true;
        }
    }

    // A key held for some frames (one by default: down in that frame, up in the next).
    public class Key : Gesture {
        public KeyCode m_key;
        public int m_frames = 1;

        public override bool Apply(int frame, Dictionary<int, Vector2> fingers, HashSet<KeyCode> keys) {
            if (frame < m_frames) {
                keys.Add(m_key);
            }
            return frame < m_frames;
        }
    }

    List<Gesture> m_pending = new List<Gesture>();
    List<KeyValuePair<Gesture, int>> m_active = new List<KeyValuePair<Gesture, int>>();
    Dictionary<int, Vector2> m_lastFingers = new Dictionary<int, Vector2>();
    HashSet<KeyCode> m_lastKeys = new HashSet<KeyCode>();

    public int Count {
        get { return m_pending.Count + m_active.Count; }
    }

    public void Add(Gesture gesture) {
        m_pending.Add(gesture);
        m_pending.Sort((a, b) => a.m_time.CompareTo(b.m_time));
    }

    // Entries such as "2.0 click 512 384", "7.0 click MenuButton", "6.0 drag 600 400 300 400 [frames]",
    // "8.0 pinch 512 384 100 300 [frames]", "5.5 key Escape [frames]"; several may share one string, split by ';'.
    public static InputScript Parse(IEnumerable<string> entries) {
        InputScript script = new InputScript();
        List<string> words = new List<string>();
        foreach (string entry in entries) {
            words.AddRange(entry.Split(new char[] { ' ', '\t', ';', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries));
        }
        int i = 0;
        while (i < words.Count) {
            int start = i;
            float time = Number(words, i++);
            string command = i < words.Count ? words[i++].ToLowerInvariant() : "";
            Gesture g;
            switch (command) {
                case "click":
                    Click click = new Click();
                    if (i < words.Count && !IsNumber(words[i])) {
                        click.m_target = words[i++];
                    }
                    else {
                        click.m_pos = new Vector2(Number(words, i), Number(words, i + 1));
                        i += 2;
                    }
                    g = click;
                    break;
                case "drag":
                    Drag drag = new Drag();
                    drag.m_from = new Vector2(Number(words, i), Number(words, i + 1));
                    drag.m_to = new Vector2(Number(words, i + 2), Number(words, i + 3));
                    i += 4;
                    drag.m_frames = Frames(words, ref i, drag.m_frames);
                    g = drag;
                    break;
                case "pinch":
                    Pinch pinch = new Pinch();
                    pinch.m_centre = new Vector2(Number(words, i), Number(words, i + 1));
                    pinch.m_from = Number(words, i + 2);
                    pinch.m_to = Number(words, i + 3);
                    i += 4;
                    pinch.m_frames = Frames(words, ref i, pinch.m_frames);
                    g = pinch;
                    break;
                case "key":
                    Key key = new Key();
                    if (i >= words.Count || !Enum.TryParse(words[i], true, out key.m_key)) {
                        throw new FormatException("unknown key code '" + (i < words.Count ? words[i] : "") + "'");
                    }
                    i++;
                    key.m_frames = Frames(words, ref i, key.m_frames);
                    g = key;
                    break;
                default:
                    throw new FormatException("unknown input command '" + command + "' (click, drag, pinch, key)");
            }
            g.m_time = time;
            g.m_text = string.Join(" ", words.GetRange(start, i - start));
            script.Add(g);
        }
        return script;
    }

    // Feeds the frame about to be stepped at the given time (seconds since the start): starts the gestures that
    // are due, gathers their fingers and keys and hands them to Input, mouse as finger 0, touches when asked.
    public void Feed(float time, bool touchScreen) {
        while (m_pending.Count > 0 && m_pending[0].m_time <= time + 0.0001f) {
            Console.WriteLine("[Host] " + time.ToString("0.00", CultureInfo.InvariantCulture) + "s input: " + m_pending[0].m_text);
            m_active.Add(new KeyValuePair<Gesture, int>(m_pending[0], 0));
            m_pending.RemoveAt(0);
        }
        Dictionary<int, Vector2> fingers = new Dictionary<int, Vector2>();
        HashSet<KeyCode> keys = new HashSet<KeyCode>();
        for (int i = m_active.Count - 1; i >= 0; i--) {
            KeyValuePair<Gesture, int> a = m_active[i];
            if (a.Key.Apply(a.Value, fingers, keys)) {
                m_active[i] = new KeyValuePair<Gesture, int>(a.Key, a.Value + 1);
            }
            else {
                m_active.RemoveAt(i);
            }
        }
        Vector2 mouse;
        if (fingers.TryGetValue(0, out mouse) || m_lastFingers.TryGetValue(0, out mouse)) {
            Input.mousePosition = new Vector3(mouse.x, mouse.y, 0f);
        }
        Input.SetMouseButton(0, fingers.ContainsKey(0));
        if (touchScreen) {
            Input.SetTouches(Touches(fingers));
        }
        foreach (KeyCode k in m_lastKeys) {
            if (!keys.Contains(k)) {
                Input.SetKey(k, false);
            }
        }
        foreach (KeyCode k in keys) {
            Input.SetKey(k, true);
        }
        m_lastFingers = fingers;
        m_lastKeys = keys;
    }

    // The touches for this frame: Began, Moved or Stationary for the fingers down, Ended for those just lifted.
    Touch[] Touches(Dictionary<int, Vector2> fingers) {
        List<Touch> touches = new List<Touch>();
        foreach (KeyValuePair<int, Vector2> f in fingers) {
            Touch t = new Touch();
            t.fingerId = f.Key;
            t.position = f.Value;
            Vector2 last;
            if (!m_lastFingers.TryGetValue(f.Key, out last)) {
                t.phase = TouchPhase.Began;
            }
            else {
                t.phase = f.Value == last ? TouchPhase.Stationary : TouchPhase.Moved;
            }
            touches.Add(t);
        }
        foreach (KeyValuePair<int, Vector2> f in m_lastFingers) {
            if (!fingers.ContainsKey(f.Key)) {
                Touch t = new Touch();
                t.fingerId = f.Key;
                t.position = f.Value;
                t.phase = TouchPhase.Ended;
                touches.Add(t);
            }
        }
        touches.Sort((a, b) => a.fingerId.CompareTo(b.fingerId));
        return touches.ToArray();
    }

    // The screen point of the centre of a named active object's collider (its own or a child's), seen by the camera
    // that draws it: the one of highest depth that has it in view and in its culling mask (a GUI camera for a button),
    // else the main camera.
    public static Vector2? ScreenPointOf(string name) {
        GameObject go = GameObject.Find(name);
        Camera cam = null;
        if (go == null) {
            return null;
        }
        Collider c = go.collider != null ? go.collider : (Collider)go.GetComponentInChildren(typeof(Collider));
        if (c == null) {
            return null;
        }
        Vector3 centre = c.bounds.center;
        foreach (Camera other in Camera.allCameras) {
            Vector3 v = other.WorldToViewportPoint(centre);
            if ((cam == null || other.depth > cam.depth) && (other.cullingMask & (1 << c.gameObject.layer)) != 0
                && v.z > other.nearClipPlane && v.z < other.farClipPlane && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f) {
                cam = other;
            }
        }
        if (cam == null) {
            cam = Camera.main;
        }
        if (cam == null) {
            return null;
        }
        Vector3 p = cam.WorldToScreenPoint(centre);
        return new Vector2(p.x, p.y);
    }

    static bool IsNumber(string s) {
        float f;
        return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f);
    }

    static float Number(List<string> words, int i) {
        float f;
        if (i >= words.Count || !float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out f)) {
            throw new FormatException("a number expected at '" + (i < words.Count ? words[i] : "the end") + "'");
        }
        return f;
    }

    // An optional frame count after a command: a whole number not followed by a command word (else it is the next time).
    static int Frames(List<string> words, ref int i, int def) {
        int n;
        if (i < words.Count && int.TryParse(words[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out n)
            && (i + 1 >= words.Count || IsNumber(words[i + 1]))) {
            i++;
            return n;
        }
        return def;
    }
}
