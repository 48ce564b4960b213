/// <summary>
/// Lists leaderboard scopes: global over all time, a week or a day, and friends over all time.
/// </summary>
public enum LeaderboardScope
{
	GlobalAllTime,
	GlobalWeek,
	GlobalDay,
	FriendsAllTime
}
