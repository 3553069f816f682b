// The start, standing in for the Unity player: loads scene 0, runs frames at 60 a second and reads touches from standard input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program
{
	const double FrameSeconds = 1.0 / 60.0;

	// Set by the reader thread once standard input has ended (after it queued its last line).
	static volatile bool endOfInput;

	public static int Main(string[] args)
	{
		ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = Console.In.ReadLine()) != null) lines.Enqueue(line);
			endOfInput = true;
		});
		reader.IsBackground = true;

		PlayerLoop.Start();
		reader.Start();

		Stopwatch clock = Stopwatch.StartNew();
		double nextFrame = 0;
		while (true)
		{
			string line;
			if (lines.TryDequeue(out line))
			{
				string output = Commands.Execute(line);
				if (output == null) break;
				if (output.Length > 0) Console.WriteLine(output);
				Console.Out.Flush();
				nextFrame = clock.Elapsed.TotalSeconds + FrameSeconds;
				continue;
			}
			// The reader sets the flag after queueing its last line, so an empty queue now means done.
			if (endOfInput && lines.IsEmpty) break;

			PlayerLoop.Frame();

			// Pace 60 frames a second of wall time; after a stall start counting again instead of catching up.
			nextFrame += FrameSeconds;
			double now = clock.Elapsed.TotalSeconds;
			if (nextFrame > now) Thread.Sleep(TimeSpan.FromSeconds(nextFrame - now));
			else if (now - nextFrame > 0.25) nextFrame = now;
		}
		Console.Out.Flush();
		return 0;
	}
}
