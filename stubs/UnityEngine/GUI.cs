// Stand-in for Unity's immediate-mode GUI (GUI, GUIContent, GUIStyle, GUISkin): records what is drawn and dispatches the frame's click.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
	public enum ImagePosition { ImageLeft, ImageAbove, ImageOnly, TextOnly }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class GUIContent
	{
		public string text = "";
		public Texture image;
		public GUIContent(string text) { this.text = text ?? ""; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(string text, Texture image) : this(text) { this.image = image; }
	}

	public class GUIStyle
	{
		public string name = "";
		public TextAnchor alignment;
		public ImagePosition imagePosition;
		public RectOffset padding = new RectOffset(), overflow = new RectOffset();
		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			name = other.name; alignment = other.alignment; imagePosition = other.imagePosition;
			padding = Copy(other.padding); overflow = Copy(other.overflow);
		}
		static RectOffset Copy(RectOffset o) { return new RectOffset(o.left, o.right, o.top, o.bottom); }
		public static implicit operator GUIStyle(string name) { return GUI.skin.GetStyle(name); }

		// measured from the text in a 16 px font: 8 px a character, 19.2 px a line
		const float font = 16;
		Texture Image(GUIContent c) { return imagePosition == ImagePosition.TextOnly ? null : c.image; }
		Vector2 WithImage(GUIContent c, float w, float h)
		{
			Texture img = Image(c);
			if (imagePosition == ImagePosition.ImageOnly) { w = 0; h = 0; }
			if (img != null)
			{
				if (imagePosition == ImagePosition.ImageAbove) { w = Math.Max(w, img.width); h += img.height; }
				else { w += img.width; h = Math.Max(h, img.height); }
			}
			return new Vector2(w + padding.horizontal, h + padding.vertical);
		}
		public Vector2 CalcSize(GUIContent content)
		{
			string[] lines = (content.text ?? "").Split('\n');
			int longest = 0;
			foreach (string l in lines) longest = Math.Max(longest, l.Length);
			// The size comes from fixed per-character and per-line figures rather than from font
			// glyph metrics, so it only approximates what Unity would measure for the same text.
			return WithImage(content, longest * 0.5f * font, lines.Length * 1.2f * font);
		}
		public float CalcHeight(GUIContent content, float width)
		{
			Texture img = Image(content);
			float avail = width - padding.horizontal - (img != null && imagePosition == ImagePosition.ImageLeft ? img.width : 0);
			int n = 0;
			foreach (string l in (content.text ?? "").Split('\n'))
				n += avail > 0 ? Math.Max(1, (int)Math.Ceiling(l.Length * 0.5f * font / avail)) : 1;
			return WithImage(content, 0, n * 1.2f * font).y;
		}
		public override string ToString() { return name; }
	}

	public class GUISkin : Object
	{
		readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);
		/// <summary>A style asked for by name always exists: it is created on first ask.</summary>
		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle s;
			// Asking for a name that is not in the skin creates and stores a new empty style here,
			// whereas Unity's GetStyle warns that the style cannot be found and gives
			// GUIStyle.none.
			if (!styles.TryGetValue(styleName ?? "", out s)) styles[styleName ?? ""] = s = new GUIStyle { name = styleName ?? "" };
			return s;
		}
		public GUIStyle button { get { return GetStyle("button"); } }
	}

	public static class GUI
	{
		public static Color color = Color.white;
		public static int depth;
		public static bool enabled = true;
		static GUISkin current, builtin;
		public static GUISkin skin
		{
			get { return current ?? (current = Builtin); }
			set { current = value ?? Builtin; }
		}
		static GUISkin Builtin { get { return builtin ?? (builtin = new GUISkin { name = "GameSkin" }); } }

		// ---- pass state (see Engine.Frame) ----
		struct Candidate { public object owner; public int ordinal, depth; public Rect rect; }
		static readonly object noOwner = new object();
		static List<GUIRecord> records = new List<GUIRecord>();
		static readonly Dictionary<object, int> ordinals = new Dictionary<object, int>();
		static readonly List<Candidate> candidates = new List<Candidate>();
		static readonly List<Rect[]> groups = new List<Rect[]>(); // {group rect, clip rect} in screen GUI space
		static Vector2? click;
		static bool resolved;
		static object owner = noOwner, winner;
		static int winnerOrdinal = -1;

		internal static void Engine_BeginPass(Vector2? click, bool resolved)
		{
			GUI.click = click;
			GUI.resolved = resolved;
			records = new List<GUIRecord>();
			ordinals.Clear();
			if (!resolved) { candidates.Clear(); winner = null; winnerOrdinal = -1; }
			Engine_BeginScript(null);
		}
		internal static void Engine_BeginScript(object owner)
		{
			GUI.owner = owner ?? noOwner;
			depth = 0;
			color = Color.white;
			enabled = true;
			current = Builtin;
			groups.Clear();
		}
		internal static List<GUIRecord> Engine_EndPass()
		{
			Engine_BeginScript(null);
			return records;
		}
		/// <summary>Picks the Button/Toggle that takes the click (lowest depth, among equal depth the last drawn); true when one does.</summary>
		internal static bool Engine_ResolveClick()
		{
			int best = -1;
			for (int i = 0; i < candidates.Count; i++)
				if (click != null && candidates[i].rect.Contains(click.Value) && (best < 0 || candidates[i].depth <= candidates[best].depth)) best = i;
			if (best < 0) return false;
			winner = candidates[best].owner;
			winnerOrdinal = candidates[best].ordinal;
			return true;
		}
		internal static void Engine_Reset()
		{
			builtin = null;
			records = new List<GUIRecord>();
			candidates.Clear();
			ordinals.Clear();
			click = null;
			resolved = false;
			winner = null;
			winnerOrdinal = -1;
			Engine_BeginScript(null);
		}

		static Rect Clip { get { return groups.Count > 0 ? groups[groups.Count - 1][1] : new Rect(-1e9f, -1e9f, 2e9f, 2e9f); } }
		static Rect Offset(Rect r)
		{
			if (groups.Count > 0) { Rect g = groups[groups.Count - 1][0]; r.x += g.x; r.y += g.y; }
			return r;
		}
		static Rect Intersect(Rect a, Rect b)
		{
			float x = Math.Max(a.x, b.x), y = Math.Max(a.y, b.y);
			return new Rect(x, y, Math.Min(a.xMax, b.xMax) - x, Math.Min(a.yMax, b.yMax) - y);
		}
		static GUIRecord Draw(string kind, Rect r, GUIContent c, GUIStyle style)
		{
			Rect v = Intersect(Offset(r), Clip);
			if (v.width < 0 || v.height < 0) return null; // clipped away by its group
			GUIRecord rec = new GUIRecord { kind = kind, rect = v, text = c.text ?? "", image = c.image, style = style != null ? style.name : null, depth = depth, owner = owner == noOwner ? null : owner };
			records.Add(rec);
			return rec;
		}
		static bool Clickable(string kind, Rect r, GUIContent c, GUIStyle style)
		{
			GUIRecord rec = Draw(kind, r, c, style);
			int ordinal;
			ordinals.TryGetValue(owner, out ordinal);
			ordinals[owner] = ordinal + 1;
			if (!resolved)
			{
				if (rec != null && enabled && click != null) candidates.Add(new Candidate { owner = owner, ordinal = ordinal, depth = depth, rect = rec.rect });
				return false;
			}
			return owner == winner && ordinal == winnerOrdinal;
		}
		static GUIContent C(string t) { return new GUIContent(t); }
		static GUIContent C(Texture t) { return new GUIContent(t); }

		public static void Label(Rect r, string text, GUIStyle style) { Draw("Label", r, C(text), style); }

		public static void Box(Rect r, string text, GUIStyle style) { Box(r, C(text), style); }
		public static void Box(Rect r, GUIContent content, GUIStyle style) { Draw("Box", r, content, style); }

		public static bool Button(Rect r, string text) { return Button(r, C(text), skin.button); }
		public static bool Button(Rect r, string text, GUIStyle style) { return Button(r, C(text), style); }
		public static bool Button(Rect r, Texture image) { return Button(r, C(image), skin.button); }
		public static bool Button(Rect r, Texture image, GUIStyle style) { return Button(r, C(image), style); }
		public static bool Button(Rect r, GUIContent content, GUIStyle style) { return Clickable("Button", r, content, style); }

		public static bool Toggle(Rect r, bool value, GUIContent content, GUIStyle style) { return Clickable("Toggle", r, content, style) ? !value : value; }

		public static void DrawTexture(Rect r, Texture image) { DrawTexture(r, image, ScaleMode.StretchToFill); }
		/// <summary>
		/// The scaleMode argument is ignored and only the rectangle is recorded, whereas Unity uses
		/// it to stretch, crop or fit the image inside the rectangle.
		/// </summary>
		public static void DrawTexture(Rect r, Texture image, ScaleMode scaleMode) { Draw("DrawTexture", r, C(image), null); }

		public static void BeginGroup(Rect r)
		{
			Rect g = Offset(r);
			groups.Add(new Rect[] { g, Intersect(g, Clip) });
		}
		public static void EndGroup()
		{
			if (groups.Count > 0) groups.RemoveAt(groups.Count - 1);
		}
	}
}
