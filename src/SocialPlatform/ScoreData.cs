/*
 * Plain data for one displayed leaderboard row, filled by LeaderboardHandler.CreateScoreList from
 * a score and its cached profile.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class ScoreData
{
    public ScoreData() { }

    public int Rank { get; set; }

    public long Score { get; set; }

    public string Name { get; set; }

    public string UserId { get; set; }

    public bool IsPlayer { get; set; }
}
