using UnityEngine;

/// <summary>
/// Kind of an enemy, read by LevelDirector before it spawns more.
/// </summary>
public class Hazard : MonoBehaviour
{
	public bool isChaser;
	public bool isWallClimber;
	public bool isEnergyBall;
	public bool isSpikeBall;
}
