/*
 * A singleton holding the ordered list of chosen characters. The list is capped by a limit equal
 * to the base limit plus the player's unlocked bonus slots, and it is saved under the
 * "Team.Selection" key as comma-separated character names. Awake sets up the base limit and an
 * empty list. Start raises the limit, subscribes to slot unlocks and restores the list from the
 * save. Each change writes the save through Commit before raising TeamMemberUpdated for the
 * affected indices.
 */
using UnityEngine;

using System.Collections.Generic;

public class Team : Singleton<Team>
{
    private const string KeyPrefix = "Team.";
    private const string SelectionKey = KeyPrefix + "Selection";

    public enum TeamMemberUpdateModes
    {
        Replaced,
        Removed,
        SwappedDirect,
        SwappedIndirect,
    }
    public delegate void TeamMemberUpdatedDelegate(
        int memberIndex, TeamMemberUpdateModes mode);
    public event TeamMemberUpdatedDelegate TeamMemberUpdated = delegate {};

    public delegate void MemberLimitRaisedDelegate(int memberLimit);
    public event MemberLimitRaisedDelegate MemberLimitRaised = delegate {};

    [SerializeField] private int baseMemberLimit;
    private int memberLimit;
    public int MemberLimit { get { return this.memberLimit; } }

    private List<Character> members;

    [SerializeField] private TeamSelectionMenu teamSelectionView;

    protected void Awake()
    {
        this.Register();
        this.memberLimit = this.baseMemberLimit;
        this.members = new List<Character>();
    }

    protected void Start()
    {
        this.memberLimit = 
            this.baseMemberLimit + Player.Shared.BonusSlotsUnlocked;
        Player.Shared.BonusSlotUnlocked += this.OnBonusSlotUnlocked;

        bool changed = false;
        string selectionSave = 
            Persistence.GetString(SelectionKey, string.Empty);
        // RemoveEmptyEntries drops blanks, so "a,,b" gives two names and an empty save gives none.
        string[] memberNames =
            selectionSave.Split(
                new char[] { ',' },
                System.StringSplitOptions.RemoveEmptyEntries);
        // Stops once the limit is reached. Names past the limit are dropped without setting
        // changed, so that alone does not rewrite the save.
        for (int i = 0;
             this.members.Count < this.memberLimit &&
             i < memberNames.Length; i++)
        {
            Character character = Shopdex.Main.GetCharacter(memberNames[i]);
            if (!character)
            {
                // Names that no longer resolve, or characters no longer owned, are skipped;
                // changed makes Commit rewrite the save without them.
                changed = true;
                continue;
            }

            CharacterRecord record = Player.Shared.GetRecord(character);
            if (!record.IsOwned)
            {
                changed = true;
                continue;
            }

            this.members.Add(character);
        }

        if (changed)
            this.Commit();
    }

    private void OnBonusSlotUnlocked()
    {
        this.memberLimit =
            this.baseMemberLimit + Player.Shared.BonusSlotsUnlocked;

        this.MemberLimitRaised.Invoke(this.memberLimit);
    }

    /// <summary>
    /// Adds with no limit check and reports the new last index as Replaced.
    /// </summary>
    public void AddMember(Character member)
    {
        this.members.Add(member);
        this.Commit();
        this.TeamMemberUpdated.Invoke(
            this.members.Count - 1, 
            TeamMemberUpdateModes.Replaced);
    }

    public void ReplaceMember(int index, Character member)
    {
        // An index equal to Count skips the removal and Insert appends, so that case adds a
        // member. A larger index makes List.Insert throw.
        if (index < this.members.Count)
        {
            Character replacedMember = this.members[index];
            replacedMember.UnloadDoll();
            replacedMember.UnloadPortraits();
            this.members.RemoveAt(index);
        }
        this.members.Insert(index, member);
        this.Commit();
        this.TeamMemberUpdated.Invoke(
            index, 
            TeamMemberUpdateModes.Replaced);
    }

    public void RemoveMember(int index)
    {
        Character member = this.members[index];
        member.UnloadDoll();
        member.UnloadPortraits();
        // Later members shift down one place, but only the removed index is announced.
        this.members.RemoveAt(index);
        this.Commit();
        this.TeamMemberUpdated.Invoke(
            index,
            TeamMemberUpdateModes.Removed);
    }

    public void SwapMembers(int indexDirect, int indexIndirect)
    {
        Character swapTemp = this.members[indexDirect];
        this.members[indexDirect] = this.members[indexIndirect];
        this.members[indexIndirect] = swapTemp;
        this.Commit();
        // Both slots are announced after one Commit, the direct index first.
        this.TeamMemberUpdated.Invoke(
            indexDirect, 
            TeamMemberUpdateModes.SwappedDirect);
        this.TeamMemberUpdated.Invoke(
            indexIndirect, 
            TeamMemberUpdateModes.SwappedIndirect);
    }

    /// <summary>
    /// Unloads each member's doll and portraits, then sends one Removed event per old slot, in
    /// order from zero.
    /// </summary>
    public void Clear()
    {
        // The count is taken before clearing, because the events below need the old number of
        // slots after the list is empty.
        int count = this.members.Count;
        for (int i = 0; i < count; i++)
        {
            this.members[i].UnloadDoll();
            this.members[i].UnloadPortraits();
        }
        this.members.Clear();
        this.Commit();

        for (int i = 0; i < count; i++)
        {
            this.TeamMemberUpdated.Invoke(i, TeamMemberUpdateModes.Removed);
        }
    }

    private void Commit()
    {
        using (Persistence.ISave save = Persistence.BeginSave())
        {
            List<string> fileNames = new List<string>();
            for (int i = 0; i < this.members.Count; i++)
                fileNames.Add(this.members[i].name);
            // Each member is saved by its object name, which Start resolves through Shopdex. An
            // empty team saves an empty string.
            save.SetString(SelectionKey, string.Join(",", fileNames.ToArray()));
        }
    }

    public int MemberCount { get { return this.members.Count; } }

    public Character GetMember(int index)
    {
        return this.members[index];
    }

    public Character[] GetMembers()
    {
        // ToArray returns a new array, so callers cannot change the team through it.
        return this.members.ToArray();
    }

    public bool Contains(Character member)
    {
        for (int i = 0; i < this.members.Count; i++)
        {
            if (this.members[i] == member)
                return true;
        }
        return false;
    }
}
