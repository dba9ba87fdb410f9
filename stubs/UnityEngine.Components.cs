// Stand-in for the Unity engine's renderers, meshes, materials, audio, animator, camera, textures and
// canvas: plain replacement that only keeps their state (nothing is drawn or heard) so the game's
// scripts run without the engine. Texture2D.EncodeToPNG writes a real PNG of its pixels.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public Material sharedMaterial { get; set; }

        /// <summary>Like the engine: on first use this renderer gets its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (sharedMaterial.owner != this)
                {
                    sharedMaterial = new Material(sharedMaterial) { owner = this };
                }
                return sharedMaterial;
            }
        }
    }

    public enum SpriteMaskInteraction { None, VisibleOutsideMask }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
        public SpriteMaskInteraction maskInteraction { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        internal Renderer owner;
        public Color color { get; set; } = Color.white;

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }
    }

    public class Mesh : Object
    {
        internal MeshFilter owner;
        private Vector3[] vertexArray = new Vector3[0];

        public Mesh() { }
        internal Mesh(Mesh source)
        {
            name = source.name + " Instance";
            vertexArray = source.vertices;
        }

        /// <summary>Reading gives a copy; write the array back to change the mesh.</summary>
        public Vector3[] vertices
        {
            get => (Vector3[])vertexArray.Clone();
            set => vertexArray = (Vector3[])value.Clone();
        }

        /// <summary>Nothing is culled here, so no bounds are kept.</summary>
        public void RecalculateBounds()
        {
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        /// <summary>Like the engine: on first use this filter gets its own copy of the shared mesh (a new one if none).</summary>
        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null || sharedMesh.owner != this)
                {
                    sharedMesh = sharedMesh == null ? new Mesh() : new Mesh(sharedMesh);
                    sharedMesh.owner = this;
                }
                return sharedMesh;
            }
        }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] points = new Vector3[2];

        public void SetPosition(int index, Vector3 position) => points[index] = position;

        /// <summary>Sets up to the renderer's count of points (two); the count stays.</summary>
        public void SetPositions(Vector3[] positions) => Array.Copy(positions, points, Math.Min(positions.Length, points.Length));
    }

    public class ParticleSystem : Component
    {
        public void Play() { }
    }

    public class AudioSource : Behaviour
    {
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool isPlaying { get; private set; }

        /// <summary>Like the engine, a disabled or inactive source does not play.</summary>
        public void Play() => isPlaying = isActiveAndEnabled;
        public void Stop() => isPlaying = false;
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public class Animator : Behaviour
    {
        /// <summary>The state last asked for by Play, e.g. "Base Layer.Completed"; null before any.</summary>
        public string stateName { get; private set; }

        public void Play(string stateName, int layer, float normalizedTime) => this.stateName = stateName;
    }

    public class Canvas : Behaviour { }

    public class Sprite : Object { }

    public enum TextureFormat { RGB24 }

    public class RenderTexture : Object
    {
        /// <summary>The texture that ReadPixels reads from.</summary>
        public static RenderTexture active { get; set; }

        public int width { get; }
        public int height { get; }
        internal readonly byte[] pixels;

        /// <summary>depth (the depth buffer's bits) plays no part here.</summary>
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 3];
        }
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }

        /// <summary>Nothing is drawn, so rendering clears the target texture to black.</summary>
        public void Render() => Array.Clear(targetTexture.pixels);
    }

    /// <summary>RGB24 pixels, bottom row first as in the engine.</summary>
    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }
        private readonly byte[] pixels;

        /// <summary>Mipmaps play no part here.</summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 3];
        }

        /// <summary>Copies the rectangle of RenderTexture.active to (destX, destY) of this texture.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
            {
                Array.Copy(rt.pixels, (((int)source.y + y) * rt.width + (int)source.x) * 3, pixels, ((destY + y) * width + destX) * 3, (int)source.width * 3);
            }
        }

        /// <summary>The engine uploads the pixels to the graphics card here; there is none.</summary>
        public void Apply() { }

        /// <summary>An 8-bit RGB PNG of the pixels, top row first.</summary>
        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                for (int y = height - 1; y >= 0; y--)
                {
                    z.WriteByte(0);
                    z.Write(pixels, y * width * 3, width * 3);
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8;
            header[9] = 2;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] body = new byte[4 + data.Length], word = new byte[4];
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
            data.CopyTo(body, 4);
            BinaryPrimitives.WriteInt32BigEndian(word, data.Length);
            s.Write(word);
            s.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            BinaryPrimitives.WriteUInt32BigEndian(word, ~crc);
            s.Write(word);
        }
    }

    public enum AndroidActivityIndicatorStyle { DontShow, Dark }

    /// <summary>The device's spinning activity indicator: there is no screen to spin it on.</summary>
    public static class Handheld
    {
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
    }
}
