/*
 * Loads a Resources texture and wraps all of it in a sprite pivoted at its bottom-left corner; a
 * missing texture logs a warning and returns null.
 */
using UnityEngine;

public class SpriteUtilities {

	public static Sprite CreateSpriteFromResources(string path)
	{
		Texture2D texture = Resources.Load<Texture2D>(path);
		if (texture == null) {
			Log.Warning ("Could not find texture at path : " + path);
			return null;
		}

		Rect rec = new Rect(0, 0, texture.width, texture.height);
		return Sprite.Create (texture, rec, Vector2.zero);
	}
}
