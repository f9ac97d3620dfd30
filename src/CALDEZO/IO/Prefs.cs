/*
 * Static wrapper over Unity's PlayerPrefs that adds bool storage by saving true as 1 and false as
 * 0 in an int key.
 */
using UnityEngine;

namespace CALDEZO.IO {
	public static class Prefs {
		public static void DeleteAll() {
			PlayerPrefs.DeleteAll();
		}

		public static void DeleteKey(string key) {
			PlayerPrefs.DeleteKey(key);
		}

		#region Setters

		public static void SetBool(string key, bool val) {
			PlayerPrefs.SetInt(key, val ? 1 : 0);
		}

		public static void SetString(string key, string val) {
			PlayerPrefs.SetString(key, val);
		}

		public static void SetFloat(string key, float val) {
			PlayerPrefs.SetFloat(key, val);
		}

		public static void SetInt(string key, int val) {
			PlayerPrefs.SetInt(key, val);
		}
		#endregion

		#region Getters

		/// <summary>
		/// Only a stored 1 reads as true; any other int, or a missing key (which PlayerPrefs reads
		/// as 0), reads as false.
		/// </summary>
		public static bool GetBool(string key) {
			return PlayerPrefs.GetInt(key) == 1;
		}

		public static string GetString(string key) {
			return PlayerPrefs.GetString(key);
		}

		public static float GetFloat(string key) {
			return PlayerPrefs.GetFloat(key);
		}

		public static int GetInt(string key) {
			return PlayerPrefs.GetInt(key);
		}

		/// <summary>
		/// Call this to tell a missing key from a stored zero, because the getters return defaults
		/// for missing keys.
		/// </summary>
		public static bool HasKey(string key) {
			return PlayerPrefs.HasKey(key);
		}

		#endregion
	}
}
