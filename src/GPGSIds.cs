/// <summary>
/// Auto-generated GPGS IDs class.
/// </summary>
public static class GPGSIds {
	/// <summary>
	/// Leaderboard ID used by Google Play Games Services.
	/// </summary>
	public const string leaderboard_who_will_fall_longer = "YOUR_LEADERBOARD_ID";
}
