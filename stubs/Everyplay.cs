// Stand-in for the Everyplay recording service: nothing is recorded here, so there is nothing to stop.
public static class Everyplay
{
	public static void StopRecording()
	{
	}
}
