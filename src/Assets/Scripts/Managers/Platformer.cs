using UnityEngine;

/// <summary>
/// Screen class of the device, from the screen size against the 960x640 base art:
/// "1x" or "2x" assets (tk2d platform and @2x resources), phone or tablet.
/// </summary>
public static class Platformer
{
	public const float BaseWidth = 960f;
	public const float BaseHeight = 640f;

	// long side / short side from 16:9 on is a phone; tablets are 4:3 or 16:10
	private const float PhoneAspect = 1.7f;

	private static float LongSide
	{
		get { return Mathf.Max(Screen.width, Screen.height); }
	}

	private static float ShortSide
	{
		get { return Mathf.Min(Screen.width, Screen.height); }
	}

	private static bool IsMobile
	{
		get { return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; }
	}

	/// <summary>
	/// 2 when the screen is at least 1.5 times the base size on both sides, else 1.
	/// </summary>
	public static float CurRetinaScale
	{
		get
		{
			float scale = Mathf.Min(LongSide / BaseWidth, ShortSide / BaseHeight);
			return scale >= 1.5f ? 2.0f : 1.0f;
		}
	}

	public static string CurRetinaType
	{
		get { return CurRetinaScale > 1.0f ? "2x" : "1x"; }
	}

	/// <summary>
	/// A phone: a mobile device whose screen is no bigger than the base or is phone-shaped.
	/// </summary>
	public static bool IsPhone
	{
		get
		{
			if(!IsMobile || ShortSide <= 0)
				return false;
			return LongSide <= BaseWidth || LongSide / ShortSide >= PhoneAspect;
		}
	}

	/// <summary>
	/// Heavy effects are dropped on mobile devices drawing the 2x art.
	/// </summary>
	public static bool IsOptimizationNeeded()
	{
		return IsMobile && CurRetinaScale > 1.0f;
	}
}
