// Stands in for the Rave SDK's RaveScore: one row of a leaderboard (who, where, how much). The game only
// names the type (SocialScoreLevelPanel.Leaderboard); nothing in the stand-in fills leaderboards.
public class RaveScore
{
    public string userRaveId;
    public string userDisplayName;
    public string userPictureURL;
    public int position;
    public long score;
}
