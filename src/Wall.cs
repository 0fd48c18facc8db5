/// <summary>
/// The wall the avatar last hit (0 left, 1 right, -1 none yet), for the PingPong mission.
/// </summary>
public static class Wall
{
	public static int side = -1;
}
