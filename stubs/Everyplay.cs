// Stand-in for the Everyplay recording service: nothing is recorded here; stopping is printed.
public static class Everyplay
{
	public static void StopRecording()
	{
		System.Console.Out.WriteLine("Everyplay: stop recording");
	}
}
