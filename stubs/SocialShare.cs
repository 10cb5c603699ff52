// Stand-in for the social network's share service: prints the post and completes it with its post id.
using System;
using UnityEngine;

public static class SocialShare
{
	static int posts;

	public static void Post(string text, Texture2D picture, Action<string, object> onComplete)
	{
		posts++;
		string id = "post " + posts;
		Console.WriteLine("shared " + id + ": " + text + (picture != null ? " [picture " + picture.width + "x" + picture.height + "]" : ""));
		onComplete(null, id);
	}
}
