// Stand-in for the Unity engine (not Unity's code): input and immediate-mode GUI, fed by the host for each frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Space, Escape, Delete, Insert, Home, End, PageUp, PageDown,
		UpArrow, DownArrow, LeftShift, RightShift, RightControl, LeftCommand, S, W,
		Mouse0, Mouse1
	}

	public enum TouchPhase { Began, Ended }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static Dictionary<string, float> axes = new Dictionary<string, float>(), nextAxes = new Dictionary<string, float>();
		static List<Touch> touches = new List<Touch>(), nextTouches = new List<Touch>();
		public static Vector3 mousePosition { get; set; }
		public static Vector3 acceleration { get; set; } = new Vector3(0, -1, 0);

		// host side
		public static void Press(KeyCode key) { held.Add(key); }
		public static void Release(KeyCode key) { held.Remove(key); }
		public static void SetAxis(string name, float value) { nextAxes[name] = value; }
		public static void SetTouch(Vector2 position, TouchPhase phase) { nextTouches.Add(new Touch { position = position, phase = phase }); }
		internal static void Reset()
		{
			held.Clear(); before.Clear(); nextAxes.Clear(); nextTouches.Clear();
			acceleration = new Vector3(0, -1, 0);
		}
		internal static void BeginFrame()
		{
			down = new HashSet<KeyCode>(held); down.ExceptWith(before);
			up = new HashSet<KeyCode>(before); up.ExceptWith(held);
			before = new HashSet<KeyCode>(held);
			axes = nextAxes; nextAxes = new Dictionary<string, float>();
			touches = nextTouches; nextTouches = new List<Touch>();
		}

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => up.Contains(key);
		public static bool GetMouseButtonUp(int button) => up.Contains(KeyCode.Mouse0 + button);
		/// <summary>
		/// An axis that was never set, or was set only in an earlier frame, gives 0 in this stub,
		/// unlike Unity, which throws for an axis not defined in its input settings.
		/// </summary>
		public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0;
		public static int touchCount => touches.Count;
		public static Touch GetTouch(int index) => touches[index];
	}

	public enum EventType { Layout, MouseDown, Repaint }

	public class Event
	{
		public EventType type;
		public bool isMouse;
		public int clickCount;
		public static Event current { get; internal set; } = new Event();
	}

	public static class GUI
	{
		public class Control
		{
			public string text;
			public Rect rect;
		}
		public delegate void WindowFunction(int id);

		public static List<Control> controls = new List<Control>();
		static List<Control> drawing = new List<Control>();
		static Vector2? nextClick, click;
		static Vector2 lastPress;
		static float lastPressTime = -1;
		static int clicks;
		static string typed;
		static Rect focus = new Rect(-1, -1, 0, 0);
		static Vector2 offset;
		internal static float layoutY;
		internal static List<Event> events;

		// host side: a click at a point (pixels, y down) and text typed into the focused field, in the next frame
		public static void Click(Vector2 point) { nextClick = point; }
		public static void Type(string text) { typed = text; }
		internal static void Reset() { nextClick = click = null; typed = null; controls.Clear(); lastPressTime = -1; }

		// OnGUI runs to lay out, for the frame's mouse press if any, and to repaint; a press's clicks are counted up
		// while presses come near in place and time
		internal static void BeginFrame()
		{
			click = nextClick; nextClick = null;
			drawing = new List<Control>();
			bool press = click != null || Input.GetKeyDown(KeyCode.Mouse0) || Input.GetKeyDown(KeyCode.Mouse1);
			Vector2 at = click ?? new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			if (press)
			{
				clicks = Time.time - lastPressTime < 0.5f && Vector2.Distance(at, lastPress) < 5 ? clicks + 1 : 1;
				lastPress = at; lastPressTime = Time.time;
			}
			events = new List<Event> { new Event { type = EventType.Layout } };
			if (press) events.Add(new Event { type = EventType.MouseDown, isMouse = true, clickCount = clicks });
			events.Add(new Event { type = EventType.Repaint });
		}
		internal static void EndFrame() { controls = drawing; click = null; }

		static Rect Draw(Rect r, string text, GUIStyle style)
		{
			r.x += offset.x; r.y += offset.y;
			if (Event.current.type == EventType.Repaint) drawing.Add(new Control { rect = r, text = string.IsNullOrEmpty(text) && style != null ? style.name : text });
			return r;
		}
		static bool Clicked(Rect r)
		{
			if (click == null || !Event.current.isMouse || !r.Contains(click.Value)) return false;
			click = null;
			return true;
		}

		public static bool Button(Rect r, string text) => Button(r, text, null);
		public static bool Button(Rect r, string text, GUIStyle style) => Clicked(Draw(r, text, style));
		public static void Box(Rect r, string text, GUIStyle style) { Draw(r, text, style); }
		public static void Label(Rect r, string text, GUIStyle style) { Draw(r, text, style); }
		public static string TextField(Rect r, string text, int maxLength)
		{
			r = Draw(r, text, null);
			if (Clicked(r)) focus = r;
			if (typed != null && focus.x == r.x && focus.y == r.y)
			{
				text = typed.Length > maxLength ? typed.Substring(0, maxLength) : typed;
				typed = null;
			}
			return text;
		}
		/// <summary>
		/// Only calls func, with the window's corner as the offset for its controls; the title and
		/// style are ignored and no frame is drawn, unlike Unity, which draws the window with its
		/// title.
		/// </summary>
		public static Rect Window(int id, Rect r, WindowFunction func, string text, GUIStyle style)
		{
			Vector2 keep = offset;
			offset = new Vector2(r.x, r.y);
			func(id);
			offset = keep;
			return r;
		}
	}

	// stacked down the left edge
	public static class GUILayout
	{
		public static bool Button(string text)
		{
			GUI.layoutY += 24;
			return GUI.Button(new Rect(0, GUI.layoutY - 24, 150, 24), text);
		}
	}
}
