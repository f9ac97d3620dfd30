/*
 * Looks up arguments on the process command line, either returning the value paired with a key or
 * reporting whether a key appears at all.
 */
using System;
using System.Linq;
using UnityEngine;

namespace CALDEZO.IO {
	public static class CommandLineArgsParser {
		public static string Parse(string key, char delimiter = '=') {
			string[] args = Environment.GetCommandLineArgs();

			foreach(string arg in args) {
				string[] argParts = arg.Split(delimiter);

				// Only the text between the first and second delimiter is returned, so "level=a=b"
				// yields "a"; an argument with no delimiter never matches here.
				if(argParts.Length > 1 && argParts[0] == key) {
					string result = argParts[1];

					Debug.Log("Parsing \"" + key + "\" with value: " + result);

					return result;
				}
			}

			Debug.Log("Parsing \"" + key + "\". NO VALUE FOUND.");

			return string.Empty;
		}
		
		public static bool HasArg(string arg)
		{
			string[] args = Environment.GetCommandLineArgs();
			// Splits on '=' whatever delimiter Parse uses, and a bare argument with no '=' matches
			// as a whole.
			return args.Any(a => a.Split('=')[0] == arg);
		}
	}
}
