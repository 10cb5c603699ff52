/*
 * Static helpers. One formats a tick count as a single coarse time unit. The other copies an atlas
 * sprite into a new square texture.
 */
using UnityEngine;
using System;

public class Utils : MonoBehaviour {
		
	//----------------------------------------------------------------------
	#region public methods
	
	public static string DisplayInterval (long ticks) {
		TimeSpan span = new TimeSpan(ticks);
		
		// Only the largest nonzero unit is returned, so 90 minutes gives "1 hours".
		if (span.Days > 0) {
			return span.Days + " days";
		} else if (span.Hours > 0) {
			return span.Hours + " hours"; 
		} else if (span.Minutes > 0) {
			return span.Minutes + " minutes";
		} else {
			return span.Seconds + " seconds";
		}
	}
	
	public static Texture2D ExtractTexture (UISprite sprite) {
	    Texture2D tex = sprite.atlas.texture as Texture2D;
	    Rect pixelsFromUVRect = NGUIMath.ConvertToPixels(sprite.outerUV, tex.width, tex.height, true);
	    float pixelSize = sprite.atlas.pixelSize;
	    int originalX = Mathf.RoundToInt(pixelsFromUVRect.x * pixelSize);
	    int originalY = Mathf.RoundToInt(pixelsFromUVRect.y * pixelSize);
	    int originalWidth = Mathf.RoundToInt(pixelsFromUVRect.width * pixelSize);
	    int originalHeight = Mathf.RoundToInt(pixelsFromUVRect.height * pixelSize);
		// GetPixels counts rows from the bottom, so y is turned into the bottom edge of the sprite
		// rectangle.
		originalY = tex.height - (originalY + originalHeight);
		
		// Pads the sprite to a centred square. For example, 40×20 pixels gives a 40×40 texture
		// with newX 0 and newY 10.
		int newLength = Mathf.Max (originalWidth, originalHeight);
		int newX = (newLength - originalWidth) / 2;
		int newY = (newLength - originalHeight) / 2;

	    Texture2D texNew = new Texture2D (newLength, newLength, TextureFormat.RGBA32, false);
		// A new Color array holds (0,0,0,0), so the padding is transparent.
		Color[] pix = new Color[newLength * newLength];
		texNew.SetPixels(pix);
	    // GetPixels needs the atlas texture to be readable.
	    texNew.SetPixels(newX, newY, originalWidth,originalHeight, tex.GetPixels(originalX, originalY, originalWidth, originalHeight, 0), 0);
		texNew.Apply();
		return texNew;
	}
	
	#endregion
	//----------------------------------------------------------------------
	#region utils
	#endregion
	//----------------------------------------------------------------------
		
}
