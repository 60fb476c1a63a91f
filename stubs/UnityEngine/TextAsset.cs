// Stand-in for the Unity engine (UnityEngine.TextAsset): the contents of a .txt/.bytes asset; written from the game's callers.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] _bytes;
		internal TextAsset(byte[] bytes) { _bytes = bytes ?? new byte[0]; }
		public string text
		{
			get
			{
				int skip = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(_bytes, skip, _bytes.Length - skip);
			}
		}
		public byte[] bytes => (byte[])_bytes.Clone();
		public override string ToString() => text;
	}
}
