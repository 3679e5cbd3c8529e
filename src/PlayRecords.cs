/*
 * Holds the statistics of one play. PlayRecord keeps the team, a per-member assist count, bubbles
 * popped and whether time was extended. Finish stores the duration and score at the end.
 * ChainRecord keeps a histogram of chain lengths plus a count of matched drops. Both classes are
 * Serializable.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PlayRecord
{
	private Character[] teamMembers;

	private float playDuration;
	private int score;
	private ChainRecord chains;
	private int[] assistsUsed;
	private int bubblesPopped;
	private bool didExtendTime;

	public PlayRecord (Character[] teamMembers)
	{
		this.chains = new ChainRecord ();
		this.teamMembers = teamMembers;
		this.assistsUsed = new int[teamMembers.Length];
		this.bubblesPopped = 0;
		this.didExtendTime = false;
	}

	public int TeamMemberCount {
		get {
			return this.teamMembers.Length;
		}
	}

	public Character GetTeamMember (int teamMemberIndex)
	{
		// The range check uses assistsUsed, which the constructor sizes to the team, so it matches
		// the team length. An out-of-range index gives null.
		if (teamMemberIndex >= 0 && teamMemberIndex < assistsUsed.Length) {
			return this.teamMembers [teamMemberIndex];
		}
		return null;
	}

	public float PlayDuration {
		get {
			return this.playDuration;
		}
	}

	public int Score {
		get {
			return this.score;
		}
	}

	public ChainRecord Chains {
		get {
			return this.chains;
		}
	}

	public int GetAssistsUsed (int teamMemberIndex)
	{
		if (teamMemberIndex >= 0 && teamMemberIndex < assistsUsed.Length) {
			return this.assistsUsed [teamMemberIndex];
		}
		return 0;
	}

	public int TotalAssistsUsed {
		get {
			var total = 0;
			for (int i = 0; i < this.assistsUsed.Length; i++) {
				total += this.assistsUsed [i];
			}
			return total;
		}
	}

	public int BubblesPopped {
		get {
			return this.bubblesPopped;
		}
	}

	public bool DidExtendTime {
		get {
			return this.didExtendTime;
		}
	}

	public void NotifyAssistUsed (int teamMemberIndex)
	{
		// There is no range check here, so the index must lie within the team count or the array
		// access throws.
		this.assistsUsed [teamMemberIndex]++;
	}

	public void NotifyBubblePopped ()
	{
		this.bubblesPopped++;
	}

	public void NotifyTimeExtended ()
	{
		this.didExtendTime = true;
	}

	public void Finish (float playDuration, int score)
	{
		this.playDuration = playDuration;
		this.score = score;
	}
}

[System.Serializable]
public class ChainRecord
{
	private List<int> chainsByLength;
	private int dropsMatched;

	public ChainRecord ()
	{
		this.chainsByLength = new List<int> ();
		this.dropsMatched = 0;
	}

	public int LongestChain {
		get {
			// The list always ends at the largest length recorded, so Count - 1 is the longest
			// chain. After RecordChain(5) the Count is 6 and this gives 5. With nothing recorded
			// it gives -1.
			return this.chainsByLength.Count - 1;
		}
	}

	public int GetChainsWithLength (int length)
	{
		return this.chainsByLength.Count > length ? this.chainsByLength [length] : 0;
	}

	public int DropsMatched {
		get {
			return this.dropsMatched;
		}
	}

	public void RecordChain (int length)
	{
		// Pads the list with zeros up to the index. On an empty list, RecordChain(3) adds four
		// zeros and then sets index 3 to 1.
		while (this.chainsByLength.Count <= length) {
			this.chainsByLength.Add (0);
		}
		this.chainsByLength [length]++;
		// A chain of length n counts as n matched drops.
		this.dropsMatched += length;
	}

	public void NotifyUnchainedMatches (int count)
	{
		// Matches outside chains add to the drop count but not to the histogram.
		this.dropsMatched += count;
	}
}
