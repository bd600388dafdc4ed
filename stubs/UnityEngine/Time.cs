// Stand-in for Unity's Time (UnityEngine): game time of the frame (or of the fixed step inside FixedUpdate), set by EngineHost.
namespace UnityEngine
{
	public static class Time
	{
		internal static float s_Time;
		internal static float s_DeltaTime;
		internal static float s_FixedTime;
		internal static int s_FrameCount;
		internal static bool s_InFixedStep;

		// Game seconds since the start; inside FixedUpdate the time of the fixed step.
		public static float time { get { return s_InFixedStep ? s_FixedTime : s_Time; } }
		// The frame's game delta; inside FixedUpdate the fixed step.
		public static float deltaTime { get { return s_InFixedStep ? fixedDeltaTime : s_DeltaTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get { return s_FrameCount; } }

		internal static void Reset()
		{
			s_Time = 0f;
			s_DeltaTime = 0f;
			s_FixedTime = 0f;
			s_FrameCount = 0;
			s_InFixedStep = false;
		}
	}
}
