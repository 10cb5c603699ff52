// Stand-in for the app store's billing service: answers every purchase unpaid. Only a test's own call to
// SetPaid may make it answer paid.
using System;

public static class Billing
{
	internal static bool paid;

	public static void SetPaid(bool value)
	{
		paid = value;
	}

	public static void Purchase(string product, Action<bool> onResult)
	{
		Console.WriteLine("billing: " + product + (paid ? " paid" : " not paid"));
		onResult(paid);
	}
}
