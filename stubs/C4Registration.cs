// Stand-in for the registration (sign-up) service: prints that the registration page was opened.
using System;

public static class C4Registration
{
	public static int opened;

	public static void OpenRegistration()
	{
		opened++;
		Console.WriteLine("registration page opened");
	}
}
