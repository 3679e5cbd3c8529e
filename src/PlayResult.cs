/**
 * A record of everything that happened in a game from the moment the player pressed play to the moment they lost.
 */
[System.Serializable]
public class PlayResult {

	/** What happened on the Shopkin stage. */
	public PlayRecord Record;

	/** What score did the player's team achieve? */
	public int Score;

	/** What score details were given to the player for achieving their score? */
	public Player.RecordScoreResult ScoreResult;

	/** What effect did the game have on the player's progression? */
	public AccountExperienceGainResult AccountExperienceGained;

	/** What effect did the game have on the progression of each Shopkin on the team? */
	public ExperienceGainResult[] TeamExperienceGained;

	/** What effect did scanning earlier have on the progression of each Shopkin on the team? */
	public ExperienceGainResult[] TeamExperienceGainedByScan;

	/** How many coins were awarded for this score? */
	public int CoinsGainedByScore;

	/** What effect did the game have on the player's daily quest? */
	public QuestResult DailyQuest;

	/** What effect did the game have on the player's mainline campaign? */
	public QuestResult MainlineQuest;

	/** The player's resources and progress before the game (not taking into account results of the game). */
	public PlayResultOperand Before;

	/** The player's resources and progress before the game (not taking into account results of the game but taking scanning into account). */
	public PlayResultOperand BeforeScanExperience;

	/** The player's resources and progress after the game (taking into account results of the game). */
	public PlayResultOperand After;
}
