// Stand-in for the Unity engine (UnityEngine.dll): the immediate-mode GUI and textures. Nothing is
// drawn: a GUI pass keeps the texts of its controls for the host to read (Engine.controls), and a
// click the host asks for (Engine.Click) makes the next control with that text act as clicked.
// Cameras render nothing, so their pixels stay blank; PNG files are written and read by BigGustave.
using System;
using System.Collections.Generic;
using BigGustave;

namespace UnityEngine
{
    public static class GUI
    {
        private static readonly List<string> sDrawn = new List<string>();
        private static string[] sLastPass = new string[0];
        internal static string click;

        public static Matrix4x4 matrix { get; set; }
        public static bool enabled { get; set; }

        internal static string[] lastPass { get { return sLastPass; } }

        /// <summary>
        /// Each OnGUI call starts with the GUI state reset, as in Unity.
        /// </summary>
        internal static void reset()
        {
            matrix = Matrix4x4.Scale(new Vector3(1f, 1f, 1f));
            enabled = true;
        }

        internal static void endPass()
        {
            sLastPass = sDrawn.ToArray();
            sDrawn.Clear();
        }

        /// <summary>
        /// Records a control's text; an enabled control with the clicked text takes the click.
        /// </summary>
        internal static bool draw(string text, bool clickable)
        {
            sDrawn.Add(text);
            if (!clickable || !enabled || click != text)
                return false;
            click = null;
            return true;
        }
    }

    public sealed class GUILayoutOption
    {
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return GUI.draw(text, true);
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            return GUI.draw(text, true) ? !value : value;
        }

        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
        {
            for (int i = 0; i < texts.Length; ++i)
            {
                if (GUI.draw(texts[i], true))
                    selected = i;
            }
            return selected;
        }

        public static string TextArea(string text, params GUILayoutOption[] options)
        {
            GUI.draw(text, false);
            return text;
        }

        public static void Box(Texture image, params GUILayoutOption[] options) { }
    }

    public struct Matrix4x4
    {
        // Row after row.
        private float[] m_Values;

        public static Matrix4x4 Scale(Vector3 vector)
        {
            Matrix4x4 result = new Matrix4x4();
            result.m_Values = new float[16];
            result.m_Values[0] = vector.x;
            result.m_Values[5] = vector.y;
            result.m_Values[10] = vector.z;
            result.m_Values[15] = 1f;
            return result;
        }

        public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
        {
            Matrix4x4 result = new Matrix4x4();
            result.m_Values = new float[16];
            for (int row = 0; row < 4; ++row)
            {
                for (int column = 0; column < 4; ++column)
                {
                    for (int i = 0; i < 4; ++i)
                        result.m_Values[row * 4 + column] += lhs.m_Values[row * 4 + i] * rhs.m_Values[i * 4 + column];
                }
            }
            return result;
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public enum TextureFormat
    {
        ARGB32 = 5
    }

    /// <summary>
    /// Pixels are kept as BGRA bytes, the top row first.
    /// </summary>
    public class Texture : Object
    {
        internal readonly byte[] pixels;

        internal Texture(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 4];
        }

        public int width { get; private set; }
        public int height { get; private set; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : base(width, height) { }

        public static RenderTexture active { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : base(width, height) { }

        /// <summary>
        /// Copies a rect of the active render texture, counted from its bottom left, to destX, destY.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            for (int row = 0; row < (int)source.height; ++row)
            {
                int fromRow = from.height - 1 - ((int)source.y + row);
                int toRow = height - 1 - (destY + row);
                Buffer.BlockCopy(from.pixels, (fromRow * from.width + (int)source.x) * 4,
                                 pixels, (toRow * width + destX) * 4, (int)source.width * 4);
            }
        }

        public byte[] EncodeToPNG()
        {
            return PngBuilder.FromBgra32Pixels(pixels, width, height, true).Save();
        }

        /// <summary>
        /// A PNG image, or the small placeholder that stands for what isn't one.
        /// </summary>
        internal static Texture2D decode(byte[] bytes)
        {
            Png png;
            try
            {
                png = Png.Open(bytes);
            }
            catch (Exception)
            {
                return new Texture2D(8, 8, TextureFormat.ARGB32, false);
            }
            Texture2D texture = new Texture2D(png.Width, png.Height, TextureFormat.ARGB32, false);
            for (int y = 0; y < png.Height; ++y)
            {
                for (int x = 0; x < png.Width; ++x)
                {
                    Pixel pixel = png.GetPixel(x, y);
                    int at = (y * png.Width + x) * 4;
                    texture.pixels[at] = pixel.B;
                    texture.pixels[at + 1] = pixel.G;
                    texture.pixels[at + 2] = pixel.R;
                    texture.pixels[at + 3] = pixel.A;
                }
            }
            return texture;
        }
    }
}
