// Stand-in for Unity's UnityEngine.SocialPlatforms.Range: a leaderboard's range of ranks (first rank and count).
namespace UnityEngine.SocialPlatforms
{
	public struct Range
	{
		public int from;
		public int count;
		public Range(int fromValue, int valueCount) { from = fromValue; count = valueCount; }
	}
}
