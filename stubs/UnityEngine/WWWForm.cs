// Stand-in for the Unity engine (UnityEngine.WWWForm): form fields sent by WWW as application/x-www-form-urlencoded.
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) => Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));

		public byte[] data
		{
			get
			{
				var sb = new StringBuilder();
				foreach (var f in Fields) { if (sb.Length > 0) sb.Append('&'); sb.Append(WebUtility.UrlEncode(f.Key)).Append('=').Append(WebUtility.UrlEncode(f.Value)); }
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}
}
