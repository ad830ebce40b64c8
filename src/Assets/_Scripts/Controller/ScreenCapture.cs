/*
 * Copies a screen region into one shared RGB texture that every call reuses, so each capture
 * overwrites and returns the same texture.
 */
using UnityEngine;

public class ScreenCapture
{
	private static Texture2D tex;

	public static Texture2D Capture()
	{
		return Capture(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
	}
	
	public static Texture2D Capture(Rect source, int destX, int destY)
	{
		// The size includes the destination offset: a 100.4-wide source at destX 10 gives width
		// 110.
		int width = destX + Mathf.RoundToInt(source.width);
		int height = destY + Mathf.RoundToInt(source.height);
		
		if (tex == null){
			tex = new Texture2D (width, height, TextureFormat.RGB24, false);
		}
		else if (tex.width != width || tex.height != height){
			tex.Resize(width, height);
		}

		tex.ReadPixels(source, destX, destY, false);
		// Uploads the pixels just read so the texture shows them when rendered.
		tex.Apply();

		return tex;
	}
}
