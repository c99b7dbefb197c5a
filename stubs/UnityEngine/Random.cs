// Stand-in for UnityEngine's Random (static pseudo-random numbers; InitState makes a run repeatable).
namespace UnityEngine
{
	public class Random
	{
		private static System.Random rng = new System.Random();

		internal static void InitState(int seed) { rng = new System.Random(seed); }

		// A float in [0, 1], both ends included, as in Unity.
		public static float value { get { return (float)(rng.Next() / (double)(int.MaxValue - 1)); } }

		// min and max both included.
		public static float Range(float min, float max) { return min + (max - min) * value; }

		// max excluded; gives min when max <= min.
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
	}
}
