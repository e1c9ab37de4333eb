using UnityEngine;

public static class Util
{
	/// <summary>
	/// Moves a toward b; decay 16 and dt 0.1 leave about 20% of the gap.
	/// </summary>
	public static float ExpDecay(float a, float b, float decay, float dt)
	{
		return b + (a - b) * Mathf.Exp(-decay * dt);
	}

	public static float ExpDecay(float a, float b, float dt)
	{
		// this controls the rate of the decay.
		// alpha = 1 - Exp(-decay * dt);
		var decay = 16f;
		return ExpDecay(a, b, decay, dt);
	}
}
