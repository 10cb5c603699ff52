// Stand-in for the interstitial ad service: prints that an ad was shown.
using System;

public static class ChartboostAndroid
{
	public static int shown;

	public static void showInterstitial(string location)
	{
		shown++;
		Console.WriteLine("ad: interstitial shown (" + shown + " so far)");
	}
}
