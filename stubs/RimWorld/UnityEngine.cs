// Stand-in for the UnityEngine types that the mod calls; the engine itself is not rebuilt.
namespace UnityEngine
{
    /// <summary>
    /// Plain public-field structs; Rect.Contains counts the left and top edges as inside and the
    /// right and bottom edges as outside.
    /// </summary>
    public struct Vector2
    {
        public float x;
        public float y;
        public static readonly Vector2 zero = new Vector2(0f, 0f);

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public override string ToString() => $"({x}, {y})";
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;
        public static readonly Color white = new Color { r = 1f, g = 1f, b = 1f, a = 1f };

        public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public bool Contains(Vector2 point) => point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
    }

    public class Texture2D
    {
    }

    public class Shader
    {
    }
}
