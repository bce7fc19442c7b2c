// Stand-in for the engine's old GUI: GUIElement, GUITexture, GUIText with the engine's hit-test rules,
// immediate-mode GUI draws recorded for the host's screen listing, fonts and textures (real image decoding).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center }
	public enum ScaleMode { StretchToFill }
	public enum TextureFormat { RGBA32 = 4 }

	public class GUIElement : Behaviour
	{
		/// <summary>The element's rectangle in screen pixels (origin bottom left).</summary>
		public virtual Rect GetScreenRect() { return new Rect(); }
		public bool HitTest(Vector3 screenPosition) { return GetScreenRect().Contains(new Vector2(screenPosition.x, screenPosition.y)); }
	}

	public sealed class GUITexture : GUIElement
	{
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;

		/// <summary>The engine's rule: position × screen size, centred by the scale part, plus the pixel inset.</summary>
		public override Rect GetScreenRect()
		{
			var p = transform.position; var s = transform.localScale;
			float w = Screen.width * s.x, h = Screen.height * s.y;
			return new Rect(p.x * Screen.width - w * 0.5f + pixelInset.x, p.y * Screen.height - h * 0.5f + pixelInset.y, w + pixelInset.width, h + pixelInset.height);
		}
	}

	public sealed class GUIText : GUIElement
	{
		public string text = "";
		public Font font;
		public Material material = new Material((Shader)null);
		public int fontSize;
		public TextAnchor anchor;
		public TextAlignment alignment;
		public Vector2 pixelOffset;
		public float lineSpacing = 1f;
		public Color color { get { return material.color; } set { material.color = value; } }

		/// <summary>A text box from the font size and the text's longest line, placed by the anchor.</summary>
		public override Rect GetScreenRect()
		{
			var lines = (text ?? "").Split('\n');
			float size = fontSize > 0 ? fontSize : font != null && font.fontSize > 0 ? font.fontSize : 16;
			// Width is estimated as half the font size for each character of the longest line,
			// where Unity measures the font's glyphs. For example, two lines of 2 and 4 characters
			// at size 20 give a box 40 wide and 40 high.
			float w = lines.Max(l => l.Length) * size * 0.5f, h = lines.Length * size * lineSpacing;
			var p = transform.position;
			float x = p.x * Screen.width + pixelOffset.x, y = p.y * Screen.height + pixelOffset.y;
			int col = (int)anchor % 3, row = (int)anchor / 3;
			x -= col * w * 0.5f;
			y -= row == 0 ? h : row == 1 ? h * 0.5f : 0;
			return new Rect(x, y, w, h);
		}
	}

	public class Font : Object
	{
		public Material material = new Material((Shader)null);
		public int fontSize;
		public Font(string name) { this.name = name; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		internal Color32[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
		/// <summary>
		/// The format and mipmap arguments are ignored, and pixels are always kept as one Color32
		/// per texel with no mip levels. Unity instead allocates the given format and, when mipmap
		/// is true, a mip chain.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width; this.height = height;
			pixels = new Color32[width * height];
		}

		/// <summary>Decodes PNG or JPG bytes (StbImageSharp) and takes their size; false when they are no image.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0) return false;
			try
			{
				var img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
				width = img.Width; height = img.Height;
				pixels = new Color32[width * height];
				for (int y = 0; y < height; y++)
					for (int x = 0; x < width; x++)
					{
						int i = ((height - 1 - y) * width + x) * 4;
						pixels[y * width + x] = new Color32(img.Data[i], img.Data[i + 1], img.Data[i + 2], img.Data[i + 3]);
					}
				return true;
			}
			catch (Exception) { width = height = 8; pixels = new Color32[64]; return false; }
		}

		public byte[] EncodeToJPG() { return EncodeToJPG(75); }
		public byte[] EncodeToJPG(int quality)
		{
			var data = new byte[width * height * 4];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					var c = pixels[y * width + x]; int i = ((height - 1 - y) * width + x) * 4;
					data[i] = c.r; data[i + 1] = c.g; data[i + 2] = c.b; data[i + 3] = c.a;
				}
			using (var ms = new MemoryStream())
			{
				new StbImageWriteSharp.ImageWriter().WriteJpg(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
				return ms.ToArray();
			}
		}

		public void SetPixel(int x, int y, Color c) { pixels[y * width + x] = new Color32((byte)(c.r * 255), (byte)(c.g * 255), (byte)(c.b * 255), (byte)(c.a * 255)); }
	}

	public struct Color32
	{
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public class Shader : Object { }

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; name = source.name; props = new Dictionary<string, object>(source.props); }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		/// <summary>
		/// This is a plain field kept apart from the property store, where Unity reads and writes
		/// it as the offset of the _MainTex property.
		/// </summary>
		public Vector2 mainTextureOffset;
		public Color GetColor(string prop) { return props.TryGetValue(prop, out var v) ? (Color)v : Color.white; }
		public void SetColor(string prop, Color c) { props[prop] = c; }
		public Texture GetTexture(string prop) { return props.TryGetValue(prop, out var v) ? (Texture)v : null; }
		public void SetTexture(string prop, Texture t) { props[prop] = t; }
		public float GetFloat(string prop) { return props.TryGetValue(prop, out var v) ? (float)v : 0f; }
		public void SetFloat(string prop, float f) { props[prop] = f; }
	}

	/// <summary>One immediate-mode draw, kept for the screen listing.</summary>
	public sealed class GuiDraw
	{
		public Rect rect; public string texture; public Matrix4x4 matrix;
		public override string ToString() { return "draw " + texture + " at " + rect + (matrix.Equals(Matrix4x4.identity) ? "" : " (rotated)"); }
	}

	public static class GUI
	{
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static Color color = Color.white;
		/// <summary>The draws of the last frame's OnGUI calls.</summary>
		public static readonly List<GuiDraw> Draws = new List<GuiDraw>();

		internal static void BeginFrame() { Draws.Clear(); }
		internal static void BeginCall() { matrix = Matrix4x4.identity; color = Color.white; }

		public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode mode)
		{
			// Nothing is drawn, and the scale mode and GUI.color are ignored. Only the rect, the
			// texture's name and the current GUI.matrix are recorded, where Unity renders the
			// texture.
			Draws.Add(new GuiDraw { rect = position, texture = image == null ? "(none)" : image.name, matrix = matrix });
		}
	}

	public static class GUIUtility
	{
		public static void RotateAroundPivot(float angle, Vector2 pivot)
		{
			var t = Matrix4x4.TRS(new Vector3(pivot.x, pivot.y, 0), Quaternion.Euler(0, 0, angle), Vector3.one) * Matrix4x4.TRS(new Vector3(-pivot.x, -pivot.y, 0), Quaternion.identity, Vector3.one);
			GUI.matrix = t * GUI.matrix;
		}
	}
}
