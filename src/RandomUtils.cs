/*
 * Thin wrappers over UnityEngine.Random. Under NUnit, or when a bot mode is set, the static
 * constructor fixes the seed so runs repeat.
 */
using UnityEngine;
 
public static class RandomUtils
{
	const string AlphabetString = "qwertyuiopasdfghjklzxcvbnmQWERTYUIOPASDFGHJKLZXCVBNM1234567890";
	
	static RandomUtils() 
	{
        if (UnitTestDetector.IsRunningFromNUnit || Automator.Bot.Instance.Mode != Automator.BotMode.None )
		{
			SetSeedForTesting();
		}
	}
	
	public static void SetSeedForTesting()
	{
        Random.seed = 123;
	}
	
	public static int IntRange(int from, int to)
	{
        return Random.Range(from, to);
	}
	
	/// <summary>
	/// Adds one to the exclusive upper bound of integer Random.Range, so IntRangeInclusive(1, 6)
	/// can return 6.
	/// </summary>
	public static int IntRangeInclusive(int from, int to)
	{
        return Random.Range(from, to + 1);
	}
	
	public static float FloatRange(float from, float to)
	{
        return Random.Range(from, to);
	}

    public static bool Boolean()
    {
        return IntRange(0, 2) == 0;
    }
	
	/// <summary>
	/// Each character is drawn uniformly from the 62-character alphabet.
	/// </summary>
	public static string RandomString (int len)
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		for (int i = 0; i < len; ++i)
		{
			sb.Append(AlphabetString[IntRange(0,AlphabetString.Length)]);
		}
		return sb.ToString();	
	}
}
