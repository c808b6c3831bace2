/// <summary>
/// Plain holder for one leaderboard row: a name, free additional info, a score and a position in
/// another leaderboard. The constructor starts name and info as empty strings and score at 0; the
/// position is left at int's default 0. Fields are public, so the accessors are optional.
/// </summary>
public class ScoreEntry
{
	public ScoreEntry()
	{
		mName					= string.Empty;
		mAdditionalInfo			= string.Empty;
		mScore					= 0;
	}
	
	// Accessors
	
	public int GetPositionInOtherLeaderboard() { return mPositionInOtherLeaderboard; }

	public void SetPositionInOtherLeaderboard(int positionInOtherLeaderboard) { mPositionInOtherLeaderboard = positionInOtherLeaderboard; }

	public int GetScore() { return mScore; }
	
	public void SetScore(int newScore) { mScore = newScore; }
	
	public string GetName() { return mName; }
	
	public void SetName(string newName) { mName = newName; }
	
	public string GetAdditionalInfo() { return mAdditionalInfo; }
	
	public void SetAdditionalInfo(string newAdditionalInfo) { mAdditionalInfo = newAdditionalInfo; }
	
	// Attributes --------------------------------------------------------
	
	public string					mName;
	public string					mAdditionalInfo;
	public int						mScore;

	public int						mPositionInOtherLeaderboard;
}
