// Stand-in for Unity's WWW: a file:// address is found on disk; nothing else is reached from here, so any other
// request ends at once with the error a device without a network gets.
using System;
using System.IO;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		public WWW(string url)
		{
			var uri = new Uri(url, UriKind.RelativeOrAbsolute);
			if (!uri.IsAbsoluteUri || !uri.IsFile || !File.Exists(uri.LocalPath)) error = "Cannot resolve destination host";
		}

		public bool isDone => true;
		public float progress => 1f;
		public string error { get; }
		public void Dispose() { }
	}
}
