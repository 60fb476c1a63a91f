// Stand-in for the Unity engine (UnityEngine.Texture2D): size plus a real pixel array (GetPixels/SetPixels/Apply); written from the game's callers.
using System;
using System.IO;

namespace UnityEngine
{
	public sealed class Texture2D : Texture
	{
		Color[] _pixels;

		public Texture2D(int width, int height) { _width = Math.Max(0, width); _height = Math.Max(0, height); }

		internal override Object CloneAsset() { var t = new Texture2D(_width, _height) { mipMapBias = mipMapBias }; t._pixels = (Color[])_pixels?.Clone(); return t; }
		Color[] Pixels => _pixels ??= new Color[_width * _height];
		public Color[] GetPixels() => (Color[])Pixels.Clone();
		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != _width * _height) throw new ArgumentException("Array size must be at least width*height");
			_pixels = (Color[])colors.Clone();
		}
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }

		// PNG: width and height are the big-endian ints at bytes 16..23 (IHDR); empty placeholder files give 0x0.
		internal static Texture2D FromFile(string path)
		{
			int w = 0, h = 0;
			byte[] head = new byte[24];
			using (var fs = File.OpenRead(path))
			{
				int n = fs.Read(head, 0, 24);
				if (n == 24 && head[1] == (byte)'P' && head[2] == (byte)'N' && head[3] == (byte)'G')
				{
					w = (head[16] << 24) | (head[17] << 16) | (head[18] << 8) | head[19];
					h = (head[20] << 24) | (head[21] << 16) | (head[22] << 8) | head[23];
				}
			}
			return new Texture2D(w, h);
		}
		internal static Texture2D FromBytes(byte[] b)
		{
			if (b != null && b.Length >= 24 && b[1] == (byte)'P' && b[2] == (byte)'N' && b[3] == (byte)'G')
				return new Texture2D((b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19], (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23]);
			return new Texture2D(0, 0);
		}
	}
}
