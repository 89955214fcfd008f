// Stand-in for the game's Android native bridge (device id, bundle id, screen timeout, progress circle): answers from settings the host can set; no circle is shown.
using System;
using System.Security.Cryptography;
using System.Text;

public static class AndroidNativeAPI
{
	// Host-side device settings.
	public static string UDID = DeviceId();
	public static string BundleID = "com.norralia.toddandjessicastory.android.full";
	public static int ScreenOffTimeout = 60 * 1000;	// milliseconds, as Android's setting

	public static string getUDID()
	{
		return UDID;
	}

	public static string getBundleID()
	{
		return BundleID;
	}

	public static int getScreenOffTimeout()
	{
		return ScreenOffTimeout;
	}

	public static void showProgressCircle()
	{
	}

	public static void hideProgressCircle()
	{
	}

	// Stable for this machine and user, like a device id.
	static string DeviceId()
	{
		byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
		return Convert.ToHexString(hash, 0, 16).ToLowerInvariant();
	}
}
