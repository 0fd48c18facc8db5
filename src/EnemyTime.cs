using UnityEngine;

/// <summary>
/// Enemy clock: Unity's times scaled by the difficulty multiplier that LevelDirector raises.
/// </summary>
public static class EnemyTime
{
	public static float multiplier = 1.0f;

	public static float deltaTime
	{
		get { return Time.deltaTime * multiplier; }
	}

	public static float fixedDeltaTime
	{
		get { return Time.fixedDeltaTime * multiplier; }
	}
}
