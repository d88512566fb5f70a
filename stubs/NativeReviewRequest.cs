// Stand-in for the native store review prompt (an OS dialog): prints that it would ask.
using System;

public static class NativeReviewRequest
{
	public static void RequestReview () { Console.WriteLine ("[Review] review requested"); }
}
