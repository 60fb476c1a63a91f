// Stand-in for the Unity engine (UnityEngine.AudioClip): a named clip; length read from a WAV header when there is one; no sound.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; internal set; }
		public int frequency { get; internal set; }
		public int channels { get; internal set; }
		public int samples => (int)(length * frequency);

		/// <summary>
		/// Only a WAV header gives length, rate and channels; other formats leave them zero, where
		/// Unity decodes each format it supports.
		/// </summary>
		internal static AudioClip FromBytes(byte[] b)
		{
			var c = new AudioClip();
			try
			{
				if (b.Length >= 44 && b[0] == 'R' && b[1] == 'I' && b[2] == 'F' && b[3] == 'F' && b[8] == 'W' && b[9] == 'A' && b[10] == 'V' && b[11] == 'E')
				{
					int pos = 12, byteRate = 0;
					while (pos + 8 <= b.Length)
					{
						string id = System.Text.Encoding.ASCII.GetString(b, pos, 4); int size = BitConverter.ToInt32(b, pos + 4);
						if (id == "fmt ") { c.channels = BitConverter.ToInt16(b, pos + 10); c.frequency = BitConverter.ToInt32(b, pos + 12); byteRate = BitConverter.ToInt32(b, pos + 16); }
						else if (id == "data" && byteRate > 0) { c.length = Math.Min(size, b.Length - pos - 8) / (float)byteRate; break; }
						pos += 8 + size + (size & 1);
					}
				}
			}
			catch (Exception) { }
			return c;
		}
	}
}
