// Stand-in for Unity's immediate-mode GUI: nothing is drawn; every control of a frame is recorded for the host to print,
// GUI.* controls with a rect answer the host's mouse by hit-testing, GUILayout.* controls are pressed, typed into or set by the host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Only MouseDown and Repaint exist, unlike Unity, whose EventType also has Layout, MouseUp,
	/// MouseDrag, KeyDown and others; the numbers of the two kept here match Unity's.
	/// </summary>
	public enum EventType { MouseDown = 0, Repaint = 7 }

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	// One control drawn in a frame: its kind, text (a texture's name for an image), style name, screen rect where one is given.
	public sealed class GUIRecord
	{
		public string kind, text, style, owner;
		public Rect? rect;
		public float value;
		public bool enabled;
		public int depth;

		public override string ToString()
		{
			string r = rect.HasValue ? string.Format(" @({0:0},{1:0} {2:0}x{3:0})", rect.Value.x, rect.Value.y, rect.Value.width, rect.Value.height) : string.Empty;
			string v = kind == "Slider" || kind == "Toggle" ? " = " + value.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture) : string.Empty;
			return kind + " \"" + text + "\" [" + style + "]" + v + r + (enabled ? string.Empty : " (disabled)");
		}
	}

	public sealed class Event
	{
		public EventType type { get; set; }
		public bool alt { get; set; }
		public bool control { get; set; }
		public bool shift { get; set; }
		public static Event current { get; set; } = new Event { type = EventType.Repaint };
	}

	public class GUIContent
	{
		internal string text;
		public GUIContent(string text) { this.text = text ?? string.Empty; }
		/// <summary>
		/// A new empty content is made on each get, unlike Unity, where none is one shared
		/// instance.
		/// </summary>
		public static GUIContent none { get { return new GUIContent(string.Empty); } }
	}

	public class RectOffset
	{
		public int left { get; set; }
		public int right { get; set; }
		public int top { get; set; }
		public int bottom { get; set; }
		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		internal RectOffset Copy() { return new RectOffset(left, right, top, bottom); }
	}

	public class GUIStyleState
	{
		public Texture2D background { get; set; }
	}

	public class GUIStyle
	{
		internal string name = string.Empty;
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public GUIStyleState active { get; set; } = new GUIStyleState();
		public RectOffset border { get; set; } = new RectOffset();
		public RectOffset margin { get; set; } = new RectOffset();
		public RectOffset overflow { get; set; } = new RectOffset();
		public RectOffset padding { get; set; } = new RectOffset();
		public TextAnchor alignment { get; set; }
		public float fixedHeight { get; set; }
		public float fixedWidth { get; set; }
		public int fontSize { get; set; }

		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			name = other.name;
			normal = new GUIStyleState { background = other.normal.background };
			active = new GUIStyleState { background = other.active.background };
			border = other.border.Copy();
			margin = other.margin.Copy();
			overflow = other.overflow.Copy();
			padding = other.padding.Copy();
			alignment = other.alignment;
			fixedHeight = other.fixedHeight;
			fixedWidth = other.fixedWidth;
			fontSize = other.fontSize;
		}

		public static GUIStyle none { get { return new GUIStyle { name = "none" }; } }

		// Estimates: a character is 0.55 em wide, a line 1.25 em high (14 px when no size is set).
		float em { get { return fontSize > 0 ? fontSize : 14; } }
		float lineHeight { get { return em * 1.25f; } }

		/// <summary>
		/// Size comes from character counts rather than a font, unlike Unity, which measures the
		/// glyphs of the style's font: "AB" with no font size gives 2 × 14 × 0.55 = 15.4 wide and 1
		/// × 17.5 high, plus padding, unless a fixed width or height is set.
		/// </summary>
		public Vector2 CalcSize(GUIContent content)
		{
			float w = 0f;
			string[] lines = content.text.Split('\n');
			foreach (string line in lines) w = Mathf.Max(w, line.Length * em * 0.55f);
			return new Vector2(fixedWidth > 0f ? fixedWidth : w + padding.horizontal, fixedHeight > 0f ? fixedHeight : lines.Length * lineHeight + padding.vertical);
		}

		/// <summary>
		/// Wrapping counts characters per line instead of breaking at words as Unity does: width
		/// 100 at 14 px fits (int)(100 / 7.7) = 12 characters, so a 30-character line takes 3
		/// lines, 52.5 high plus padding.
		/// </summary>
		public float CalcHeight(GUIContent content, float width)
		{
			if (fixedHeight > 0f) return fixedHeight;
			int perLine = Mathf.Max(1, (int)((width - padding.horizontal) / (em * 0.55f)));
			int lines = 0;
			foreach (string line in content.text.Split('\n')) lines += Mathf.Max(1, (line.Length + perLine - 1) / perLine);
			return lines * lineHeight + padding.vertical;
		}
	}

	// A placeholder skin: every style asked for by name is a blank style of that name.
	public class GUISkin : ScriptableObject
	{
		readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();

		public GUIStyle GetStyle(string styleName)
		{
			if (!styles.TryGetValue(styleName, out GUIStyle s)) styles[styleName] = s = new GUIStyle { name = styleName };
			return s;
		}

		public GUIStyle label { get { return GetStyle("label"); } set { styles["label"] = value; } }
		public GUIStyle verticalScrollbar { get { return GetStyle("verticalscrollbar"); } set { styles["verticalscrollbar"] = value; } }
		public GUIStyle verticalScrollbarThumb { get { return GetStyle("verticalscrollbarthumb"); } set { styles["verticalscrollbarthumb"] = value; } }
	}

	public sealed class GUILayoutOption
	{
		internal readonly string kind;
		internal readonly float value;
		internal GUILayoutOption(string kind, float value) { this.kind = kind; this.value = value; }
	}

	public class GUI
	{
		static readonly GUISkin defaultSkin = new GUISkin();
		static GUISkin _skin;
		internal static readonly List<GUIRecord> records = new List<GUIRecord>();
		internal static List<GUIRecord> lastFrame = new List<GUIRecord>();
		internal static readonly Stack<Vector2> offsets = new Stack<Vector2>();
		internal static Vector2 offset, scale = Vector2.one, translation;
		internal static bool answering;
		internal static string owner;
		internal static string press, hold, focused, nextControlName;
		internal static bool pressFound;
		internal static readonly Dictionary<int, string> typing = new Dictionary<int, string>();
		internal static readonly Dictionary<int, float> sliding = new Dictionary<int, float>();
		internal static int textFieldIndex, layoutSliderIndex;

		public static Color color { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static int depth { get; set; }
		public static GUISkin skin { get { return _skin ?? defaultSkin; } set { _skin = value; } }

		internal static void Reset()
		{
			records.Clear();
			lastFrame = new List<GUIRecord>();
			press = hold = focused = nextControlName = null;
			typing.Clear();
			sliding.Clear();
			Event.current = new Event { type = EventType.Repaint };
		}

		// Runs OnGUI of every enabled behaviour: a MouseDown pass when a button went down this frame, then the Repaint pass,
		// in which the controls are recorded and answer.
		internal static void Frame(List<MonoBehaviour> behaviours)
		{
			records.Clear();
			pressFound = false;
			bool shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
			bool control = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
			bool alt = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
			if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2))
				Pass(EventType.MouseDown, behaviours, shift, control, alt);
			textFieldIndex = layoutSliderIndex = 0;
			Pass(EventType.Repaint, behaviours, shift, control, alt);
			lastFrame = new List<GUIRecord>(records);
			press = null;
			typing.Clear();
			sliding.Clear();
		}

		/// <summary>
		/// No Layout event is sent, unlike Unity, which calls OnGUI with a Layout event before each
		/// input and Repaint event; only the Repaint pass records controls and answers presses.
		/// </summary>
		static void Pass(EventType type, List<MonoBehaviour> behaviours, bool shift, bool control, bool alt)
		{
			answering = type == EventType.Repaint;
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				Action onGUI = b.Handler("OnGUI");
				if (onGUI == null || !b.started || !b.isActiveAndEnabled) continue;
				Event.current = new Event { type = type, shift = shift, control = control, alt = alt };
				color = Color.white;
				enabled = true;
				_skin = null;
				offsets.Clear();
				offset = translation = Vector2.zero;
				scale = Vector2.one;
				owner = b.GetType().Name;
				try { onGUI(); }
				catch (Exception e) { Debug.LogException(e); }
			}
			answering = false;
			Event.current = new Event { type = EventType.Repaint };
		}

		internal static GUIRecord Record(string kind, string text, GUIStyle style, Rect? rect)
		{
			GUIRecord r = new GUIRecord { kind = kind, text = text ?? string.Empty, style = style == null ? string.Empty : style.name, rect = rect.HasValue ? ToScreen(rect.Value) : (Rect?)null, enabled = enabled, depth = depth, owner = owner };
			if (answering) records.Add(r);
			return r;
		}

		internal static Rect ToScreen(Rect r)
		{
			return new Rect(translation.x + scale.x * (r.x + offset.x), translation.y + scale.y * (r.y + offset.y), r.width * scale.x, r.height * scale.y);
		}

		static Vector2 MouseGUI(Vector3 m) { return new Vector2(m.x, Screen.height - m.y); }

		// A host press by text or style name answers the first enabled control it names.
		internal static bool Pressed(GUIRecord r, bool repeat)
		{
			if (!answering || !r.enabled) return false;
			if (press != null && !pressFound && (r.text == press || r.style == press)) { pressFound = true; return true; }
			return repeat && hold != null && (r.text == hold || r.style == hold);
		}

		internal static bool Clicked(GUIRecord r, bool repeat)
		{
			if (Pressed(r, repeat)) return true;
			if (!answering || !r.enabled || !r.rect.HasValue || press != null) return false;
			Rect s = r.rect.Value;
			if (!s.Contains(MouseGUI(Input.mouseDownPosition))) return false;
			if (repeat) return Input.GetMouseButton(0) && s.Contains(MouseGUI(Input.mousePosition));
			return Input.GetMouseButtonUp(0) && s.Contains(MouseGUI(Input.mousePosition));
		}

		public static void Label(Rect position, string text, GUIStyle style) { Record("Label", text, style, position); }
		public static void Label(Rect position, Texture image) { Record("Texture", image == null ? string.Empty : image.name, null, position); }
		public static void Box(Rect position, string text, GUIStyle style) { Record("Box", text, style, position); }
		public static void DrawTexture(Rect position, Texture image) { Label(position, image); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { Label(position, image); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { Label(position, image); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Clicked(Record("Button", text, style, position), false); }
		public static bool RepeatButton(Rect position, string text, GUIStyle style) { return Clicked(Record("RepeatButton", text, style, position), true); }
		public static bool RepeatButton(Rect position, Texture image, GUIStyle style) { return Clicked(Record("RepeatButton", image == null ? string.Empty : image.name, style, position), true); }

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb)
		{
			GUIRecord r = Record("Slider", string.Empty, slider, position);
			Rect s = r.rect.Value;
			if (answering && r.enabled && Input.GetMouseButton(0) && s.Contains(MouseGUI(Input.mouseDownPosition)) && s.width > 0f)
				value = Mathf.Lerp(leftValue, rightValue, (MouseGUI(Input.mousePosition).x - s.x) / s.width);
			r.value = value;
			return value;
		}

		public static void BeginGroup(Rect position)
		{
			offsets.Push(offset);
			offset = offset + new Vector2(position.x, position.y);
		}

		public static void EndGroup() { offset = offsets.Count > 0 ? offsets.Pop() : Vector2.zero; }

		public static void SetNextControlName(string name) { nextControlName = name; }
		public static void FocusControl(string name) { focused = name; }
		public static string GetNameOfFocusedControl() { return focused ?? string.Empty; }
	}

	public class GUILayout
	{
		static GUILayoutOption Option(string kind, float value) { return new GUILayoutOption(kind, value); }
		public static GUILayoutOption Width(float width) { return Option("Width", width); }
		public static GUILayoutOption Height(float height) { return Option("Height", height); }
		public static GUILayoutOption MaxHeight(float maxHeight) { return Option("MaxHeight", maxHeight); }
		public static GUILayoutOption ExpandWidth(bool expand) { return Option("ExpandWidth", expand ? 1 : 0); }
		public static GUILayoutOption ExpandHeight(bool expand) { return Option("ExpandHeight", expand ? 1 : 0); }

		static GUIRecord Record(string kind, string text, GUIStyle style, GUILayoutOption[] options)
		{
			GUIRecord r = GUI.Record(kind, text, style, null);
			GUILayoutUtility.Last(text, style, options);
			return r;
		}

		static string Name(Texture image) { return image == null ? string.Empty : image.name; }

		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { Record("Label", text, style, options); }
		public static void Label(string text, params GUILayoutOption[] options) { Record("Label", text, GUI.skin.label, options); }
		public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { Record("Label", content.text, style, options); }
		public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options) { Record("Texture", Name(image), style, options); }
		public static void Label(Texture image, params GUILayoutOption[] options) { Record("Texture", Name(image), null, options); }
		/// <summary>
		/// Layout buttons answer only a host Press or Hold, never the mouse, since they carry no
		/// rect, unlike Unity, where clicking them works as for GUI.Button.
		/// </summary>
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Pressed(Record("Button", text, style, options), false); }
		public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options) { return GUI.Pressed(Record("Button", Name(image), style, options), false); }
		public static bool RepeatButton(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Pressed(Record("RepeatButton", text, style, options), true); }

		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options)
		{
			GUIRecord r = Record("Toggle", text, style, options);
			if (GUI.Pressed(r, false)) value = !value;
			r.value = value ? 1f : 0f;
			return value;
		}

		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			return HorizontalSlider(value, leftValue, rightValue, GUI.skin.GetStyle("horizontalslider"), GUI.skin.GetStyle("horizontalsliderthumb"), options);
		}

		public static float HorizontalSlider(float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb, params GUILayoutOption[] options)
		{
			GUIRecord r = Record("Slider", string.Empty, slider, options);
			if (GUI.answering && r.enabled && GUI.sliding.TryGetValue(GUI.layoutSliderIndex, out float set)) value = Mathf.Clamp(set, Mathf.Min(leftValue, rightValue), Mathf.Max(leftValue, rightValue));
			if (GUI.answering) GUI.layoutSliderIndex++;
			r.value = value;
			return value;
		}

		static string Field(string kind, string text, GUIStyle style, GUILayoutOption[] options)
		{
			string name = GUI.nextControlName;
			GUI.nextControlName = null;
			GUIRecord r = Record(kind, text, style, options);
			if (GUI.answering && r.enabled && GUI.typing.TryGetValue(GUI.textFieldIndex, out string typed))
			{
				text = typed;
				if (name != null) GUI.focused = name;
			}
			if (GUI.answering) GUI.textFieldIndex++;
			r.text = text ?? string.Empty;
			return text;
		}

		public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) { return Field("TextField", text, style, options); }
		public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options) { return Field("TextArea", text, style, options); }

		public static string PasswordField(string password, char maskChar, GUIStyle style, params GUILayoutOption[] options)
		{
			return Field("PasswordField", password, style, options);
		}

		/// <summary>
		/// Layout groups, spaces and scroll views do nothing here, unlike Unity, which places
		/// controls by them; BeginScrollView returns its position unchanged, so a view never
		/// scrolls.
		/// </summary>
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }

		public static void BeginArea(Rect screenRect) { GUI.BeginGroup(screenRect); }

		public static void BeginArea(Rect screenRect, string text, GUIStyle style)
		{
			GUI.Record("Area", text, style, screenRect);
			GUI.BeginGroup(screenRect);
		}

		public static void EndArea() { GUI.EndGroup(); }
	}

	public class GUILayoutUtility
	{
		static Rect last;

		// Layout has no computed positions here: the last control's rect is its estimated size at the current group's origin.
		internal static void Last(string text, GUIStyle style, GUILayoutOption[] options)
		{
			Vector2 size = (style ?? GUI.skin.label).CalcSize(new GUIContent(text));
			if (options != null)
				foreach (GUILayoutOption o in options)
				{
					if (o == null) continue;
					// Only Width and Height change the estimated size; MaxHeight, ExpandWidth and
					// ExpandHeight are ignored, unlike Unity, which applies them in layout.
					if (o.kind == "Width") size.x = o.value;
					if (o.kind == "Height") size.y = o.value;
				}
			last = new Rect(0f, 0f, size.x, size.y);
		}

		public static Rect GetLastRect() { return last; }
	}

	public class GUIUtility
	{
		/// <summary>
		/// A plain string shared by host and code, unlike Unity, which reads and writes the system
		/// clipboard.
		/// </summary>
		public static string systemCopyBuffer { get; set; } = string.Empty;

		public static Vector2 GUIToScreenPoint(Vector2 guiPoint)
		{
			Rect r = GUI.ToScreen(new Rect(guiPoint.x, guiPoint.y, 0f, 0f));
			return new Vector2(r.x, r.y);
		}

		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
		{
			GUI.translation = new Vector2(pivotPoint.x + scale.x * (GUI.translation.x - pivotPoint.x), pivotPoint.y + scale.y * (GUI.translation.y - pivotPoint.y));
			GUI.scale = new Vector2(GUI.scale.x * scale.x, GUI.scale.y * scale.y);
		}
	}

	public static partial class Host
	{
		// The controls drawn in the last frame.
		public static IList<GUIRecord> Controls { get { return GUI.lastFrame.AsReadOnly(); } }

		// Presses (for one frame) the first enabled button or toggle whose text or style name is target; returns whether one answered.
		// As in a click, the mouse button goes up in that frame (it went down on that control, so no other answers the mouse).
		public static bool Press(string target)
		{
			GUI.press = target;
			Input.buttons[0] = true;
			Frame();
			return GUI.pressFound;
		}

		// Holds a repeat button (by text or style name) down until Release.
		public static void Hold(string target) { GUI.hold = target; }
		public static void Release() { GUI.hold = null; }

		// Types text into the index-th text field of the next frame (replacing its content).
		public static void Type(int index, string text) { GUI.typing[index] = text; }

		// Sets the index-th layout slider of the next frame.
		public static void SetSlider(int index, float value) { GUI.sliding[index] = value; }
	}
}
