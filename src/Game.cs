/*
 * Drives the top-level flow between title, team selection, play and post-game. Each step sets the
 * state, calls UpdateForStateChange to adjust framerate and camera layers, and shows the matching
 * menu through the menu controller. Leaving play goes through ReturnHome or PlayAgain, which first
 * clean up or discard the current run and clear boosts.
 */
using System;
using System.Collections;
using UnityEngine;

public class Game : Singleton<Game>
{
	public enum States
	{
		NotReady,
		Ready,
		SelectingTeam,
		Playing,
		PostGame,
		PostPostGame
	}

	private Menu[] topLevelMenus;

	private Game.States state;

	[SerializeField]
	private LayerMask playLayer;

	public Game.States State
	{
		get
		{
			return this.state;
		}
	}

	protected void Awake()
	{
		this.Register();
		this.state = Game.States.NotReady;
	}

	protected IEnumerator Start()
	{
		this.state = Game.States.Ready;
		this.UpdateForStateChange();
		// Waiting one frame defers showing the title menu until after the first frame.
		yield return null;
		Singleton<MenuController>.Shared.Show(Singleton<TitleMenu>.Shared);
	}

	public void BeginTeamSelection()
	{
		Analytics.ReportFirstTimeUserFlow(Tutorial.FunnelProgress);
		// With no owned characters there is no team to pick, so selection is skipped and play
		// starts directly.
		if (!Singleton<Player>.Shared.IsAnyCharacterOwned)
		{
			this.ConfirmTeam();
			return;
		}
		this.state = Game.States.SelectingTeam;
		this.UpdateForStateChange();
		Singleton<MenuController>.Shared.Show(Singleton<TeamSelectionMenu>.Shared);
	}

	public void ConfirmTeam()
	{
		// If no life can be spent, the game returns to the title instead of starting. Otherwise
		// the save is disposed, flushing the spent life, before play begins.
		using (Persistence.ISave save = Persistence.BeginSave())
		{
			if (!Singleton<Player>.Shared.TrySpendLife(save))
			{
				this.ReturnHome();
				return;
			}
		}
		this.state = Game.States.Playing;
		this.UpdateForStateChange();
		Singleton<MenuController>.Shared.Show(Singleton<PlayMenu>.Shared);
		CharacterRecord[] teamRecords = new CharacterRecord[Singleton<Team>.Shared.MemberCount];
		for (int i = 0; i < teamRecords.Length; i++)
		{
			teamRecords[i] = Singleton<Player>.Shared.GetRecord(Singleton<Team>.Shared.GetMember(i));
		}
		// The tutorial override is used only when it has exactly one prefab per drop type;
		// otherwise random drops are chosen using the team members.
		Character[] dropsPrefabs = Tutorial.State.Play.DropPrefabsOverride;
		if (dropsPrefabs == null || dropsPrefabs.Length != Singleton<Play>.Shared.DropTypeCount)
		{
			dropsPrefabs = Shopdex.Main.GetRandomCharactersForDrops(Singleton<Play>.Shared.DropTypeCount, Singleton<Team>.Shared.GetMembers());
		}
		Singleton<Play>.Shared.BeginRun(dropsPrefabs);
		Analytics.ReportPlayBegin(teamRecords, Singleton<Boosts>.Shared);
	}

	public void ShowPostGame(PlayResult result)
	{
		Singleton<Tutorial>.Shared.IncrementFTUProgress();
		Analytics.ReportFirstTimeUserFlow(Tutorial.FunnelProgress);
		this.state = Game.States.PostGame;
		this.UpdateForStateChange();
		Singleton<MenuController>.Shared.Show(Singleton<PostGameMenu>.Shared);
		Singleton<PostGameMenu>.Shared.BeginPresentation(result);
	}

	public void FinishPostGame()
	{
		this.state = Game.States.PostPostGame;
		this.UpdateForStateChange();
		// Quest rollovers run after the state change, in one save that is flushed at the end of
		// the using block.
		using (Persistence.ISave save = Persistence.BeginSave())
		{
			Singleton<Player>.Shared.CheckForMainlineQuestRollover(save);
			Singleton<Player>.Shared.UpdateDailyQuestRollover(DateTime.Now, true, save);
		}
	}

	public void ReturnHome()
	{
		// A finished run is cleaned up, and a run in any other non-default state is discarded. The
		// default state means there is no run to touch.
		Play.States playState = Singleton<Play>.Shared.State;
		if (playState == Play.States.Finished)
		{
			Singleton<Play>.Shared.CleanFinishedRun();
		}
		else if (playState != default(Play.States))
		{
			Singleton<Play>.Shared.DiscardRun();
		}
		this.state = Game.States.Ready;
		this.UpdateForStateChange();
		Singleton<Boosts>.Shared.Clear();
		Singleton<MenuController>.Shared.Show(Singleton<TitleMenu>.Shared);
	}

	public void PlayAgain()
	{
		Play.States playState = Singleton<Play>.Shared.State;
		if (playState == Play.States.Finished)
		{
			Singleton<Play>.Shared.CleanFinishedRun();
		}
		else if (playState != default(Play.States))
		{
			Singleton<Play>.Shared.DiscardRun();
		}
		this.state = Game.States.Ready;
		this.UpdateForStateChange();
		Singleton<Boosts>.Shared.Clear();
		this.BeginTeamSelection();
	}

	private void UpdateForStateChange()
	{
		// One framerate preset is used only while Playing or PostGame, and the other in every
		// other state.
		Singleton<QualityController>.Shared.SetFramerate((this.state != Game.States.Playing && this.state != Game.States.PostGame) ? QualityController.Framerates.Iphone4 : QualityController.Framerates.Ipad2);
		if (this.state == Game.States.Playing || this.state == Game.States.PostGame || this.state == Game.States.PostPostGame)
		{
			// Play layer bits are added for Playing, PostGame and PostPostGame and removed
			// otherwise. With a mask of 0b0011 and a play layer of 0b1000, the camera draws 0b1011
			// during play and 0b0011 afterwards.
			Camera.main.cullingMask |= this.playLayer.value;
		}
		else
		{
			Camera.main.cullingMask &= ~this.playLayer.value;
		}
	}
}
