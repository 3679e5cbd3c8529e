/*
 * Sends gameplay, shop and ad events to both Unity Analytics and Flurry under one name and
 * parameter set. Init runs before the first scene loads and starts the Flurry session. Every
 * Report method except ReportPurchase builds an event name and a small dictionary and hands them
 * to Emit. Emit adds player context fields, sends to both services, logs each distinct Unity
 * failure once, and in development builds appends the event to a JSON-lines dump.
 * ReportFirstTimeUserFlow keeps the last funnel step in static state, so each step is reported at
 * most once per run and only going forward.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TORVONO;
using UnityEngine;
using UnityEngine.Analytics;

public static class Analytics {
    private const string flurryIOSApiKey = "FLURRY_IOS_API_KEY";
    private const string flurryAndroidApiKey = "FLURRY_ANDROID_API_KEY";

    /// <summary>
    /// Holds each non-Ok result already logged, so a given failure kind is logged once per run
    /// however often it recurs; Init creates it, so Emit depends on Init having run.
    /// </summary>
    private static HashSet<AnalyticsResult> seenErrors;
    /// <summary>
    /// Furthest funnel step already reported; it starts at the enum's zero value, so a step with
    /// that value is never emitted.
    /// </summary>
    private static Tutorial.TutorialFunnel lastReportedState;

    /// <summary>
    /// BeforeSceneLoad puts the session and error set in place before any scene script can report
    /// an event.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void Init() {
        seenErrors = new HashSet<AnalyticsResult>();

        Debug.LogFormat("Application persistent data path is '{0}'", Application.persistentDataPath);

        FlurryAnalytics.Instance.StartSession(flurryIOSApiKey, flurryAndroidApiKey, reportErrors: true);
    }

    private static void Emit(string name, Dictionary<string, object> eventData) {
        // Copies the caller's data so the context keys are not added to the caller's dictionary; a
        // caller key named AccountLevel, FirstRunDay or DaysSinceFirstRunDay would make the Add
        // calls below throw.
        var annotatedEventData = new Dictionary<string, object>();
        foreach (var pair in eventData) {
            annotatedEventData.Add(pair.Key, pair.Value);
        }

        var player = Singleton<Player>.Shared;
        // Without a shared Player the context falls back to level 0, today as first run day and 0
        // days since.
        annotatedEventData.Add("AccountLevel", (player != null) ? player.AccountLevelIndex : 0);
        annotatedEventData.Add("FirstRunDay", (player != null) ? player.FirstRunDay : Player.GetAnalyticsDay(DateTime.Now));
        // Clamped at zero: with FirstRunDay 100 and today 103 it is 3, and a clock set back before
        // the first run day gives 0 rather than a negative count.
        annotatedEventData.Add("DaysSinceFirstRunDay", (player != null) ? Mathf.Max(Player.GetAnalyticsDay(DateTime.Now) - player.FirstRunDay, 0) : 0);

        var result = UnityEngine.Analytics.Analytics.CustomEvent(name, annotatedEventData);
        
        
        // Flurry takes string parameters, so each value is converted with ToString; an int 3
        // becomes "3" and a bool becomes "True" or "False".
        Dictionary<string, string> flurryEventData = new Dictionary<string, string>();
        foreach (var pair in annotatedEventData) {
            flurryEventData.Add(pair.Key, pair.Value.ToString());
        }
        
        FlurryAnalytics.Instance.LogEventWithParameters(name, flurryEventData);
        
        // Only the Unity Analytics result is checked; a result already in seenErrors stays silent,
        // so the messages below appear once per result per run.
        if (result != AnalyticsResult.Ok && !seenErrors.Contains(result)) {
            seenErrors.Add(result);
            if (IsResultSeriousError(result)) {
                Debug.LogErrorFormat("Unable to emit analytics event due to {0} (this error will not repeat)", result);
            } else {
                Debug.LogWarningFormat("Unable to emit analytics event due to {0} (this warning will not repeat)", result);
            }
        }

        // The local dump holds the same annotated fields sent to both services.
        if (Debug.isDebugBuild) {
            EmitToDump(name, annotatedEventData);
        }
    }

    /// <summary>
    /// Writes one JSON object per line; numbers stay unquoted and other values are quoted with
    /// backslashes, newlines, carriage returns and quotes escaped; null values are skipped.
    /// </summary>
    private static void EmitToDump(string name, Dictionary<string, object> annotatedEventData) {
        var sb = new StringBuilder();
        sb.Append("{\"name\":\"" + name + "\",\"data\":{");

        var isFirst = true;
        foreach (var pair in annotatedEventData) {
            if (pair.Value == null) {
                continue;
            }

            if (isFirst) {
                isFirst = false;
            } else {
                sb.Append(",");
            }

            sb.Append("\"" + pair.Key + "\":");
            // A Reason string and AccountLevel 3 give "Reason":"…","AccountLevel":3; any other
            // type, bool included, is quoted, so WasDuplicate appears as "True".
            if (pair.Value is int || pair.Value is float || pair.Value is double || pair.Value is long) {
                sb.Append(pair.Value.ToString());
            } else {
                sb.Append("\"" + pair.Value.ToString().Replace("\\", @"\\").Replace("\n", @"\n").Replace("\r", @"\r").Replace("\"", @"\""") + "\"");
            }
        }

        sb.Append("}}");

        // Flattens any raw line breaks still in the text, such as from the event name or keys, so
        // each event occupies exactly one line.
        var eventText = sb.ToString().Replace('\n', ' ').Replace('\r', ' ');
        var path = Path.Combine(Application.persistentDataPath, "dump.jsonl");
        File.AppendAllText(path, eventText + "\r\n");
    }

    private static bool IsResultSeriousError(AnalyticsResult result) {
        switch (result) {
            case AnalyticsResult.Ok:
            case AnalyticsResult.TooManyRequests:
                return false;
            default:
                return true;
        }
    }

    public static void ReportFirstTimeUserFlow(Tutorial.TutorialFunnel funnelState) {
        // Enum values compare by their underlying numbers, so only a later step emits; after step
        // 3 is reported, calls with step 2 or 3 do nothing.
        if (funnelState > lastReportedState) {
            var name = "FirstTimeUserFlow";
            var data = new Dictionary<string, object>();
            data.Add("SubEvent", funnelState.ToString("G"));
            Emit(name, data);
            lastReportedState = funnelState;
        }
    }

    public static void ReportPurchase(UnityEngine.Purchasing.Product product) {
        // Bypasses Emit: the purchase goes only to the Unity Analytics transaction call, with no
        // context fields, no Flurry event and no dump line.
        UnityEngine.Analytics.Analytics.Transaction(product.definition.id, product.metadata.localizedPrice, product.metadata.isoCurrencyCode);
    }

    public static void ReportAdPresented(Ads.AdWatchReasons reason) {
        var name = "AdPresented";
        var data = new Dictionary<string, object>();
        data.Add("Reason", reason.ToString());
        Emit(name, data);
    }

    public static void ReportAdWatched(Ads.AdWatchReasons reason) {
        var name = "AdWatched";
        var data = new Dictionary<string, object>();
        data.Add("Reason", reason.ToString());
        Emit(name, data);
    }

    /// <summary>
    /// Sends one TeamMemberUsed per member, one BoostUsed per enabled boost, then a PlayBegin
    /// summary; members scoring 120 and 80 per 100 give TotalScorePer100 200 and TeamMemberCount 2.
    /// </summary>
    public static void ReportPlayBegin(CharacterRecord[] team, Boosts boosts) {
        var scorePer100 = 0;
        for (var i = 0; i < team.Length; ++i) {
            var member = team[i];
            scorePer100 += member.GetScorePer100();

            {
                var name = "TeamMemberUsed";
                var data = new Dictionary<string, object>();
                data.Add("TeamMember", member.Character.name);
                data.Add("LevelIndex", member.LevelIndex);
                data.Add("ScorePer100", member.GetScorePer100());
                Emit(name, data);
            }
        }

        for (var i = 0; i < Boosts.BoostNameCount; ++i) {
            // Visits each boost by casting indices 0 to BoostNameCount - 1, so it relies on the
            // enum values running contiguously from zero.
            var boostName = (BoostNames)i;
            var state = boosts.GetState(boostName);

            if (!state) {
                continue;
            }

            {
                var name = "BoostUsed";
                var data = new Dictionary<string, object>();
                data.Add("BoostName", boostName.ToString());
                data.Add("CoinCost", boosts.GetCoinCost(boostName));
                Emit(name, data);
            }
        }

        {
            var name = "PlayBegin";
            var data = new Dictionary<string, object>();
            data.Add("TotalScorePer100", scorePer100);
            data.Add("TeamMemberCount", team.Length);
            Emit(name, data);
        }
    }

    public static void ReportPlayComplete(PlayResult playResult) {
        var name = "PlayComplete";
        var data = new Dictionary<string, object>();
        data.Add("Matches", playResult.Record.Chains.DropsMatched);
        data.Add("Score", playResult.Record.Score);
        data.Add("PlayDuration", playResult.Record.PlayDuration);
        data.Add("AssistsUsed", playResult.Record.TotalAssistsUsed);
        data.Add("AccountExperienceGained", playResult.AccountExperienceGained.Experience.ExperienceGained);
        // Coin change over the play, after minus before; negative if the balance fell.
        data.Add("CoinsGained", playResult.After.Coins - playResult.Before.Coins);
        Emit(name, data);
    }

    public static void ReportAssistUsed(Character character) {
        var name = "AssistUsed";
        var data = new Dictionary<string, object>();
        data.Add("Character", character.name);
        Emit(name, data);
    }

    public static void ReportGemsBought(Market.GemBuyOption option) {
        var name = "GemsBought";
        var data = new Dictionary<string, object>();
        data.Add("Option", option.InternalId);
        data.Add("GemsGained", option.GemsGained);
        Emit(name, data);
    }

    public static void ReportCoinsBought(Market.CoinBuyOption option) {
        var name = "CoinsBought";
        var data = new Dictionary<string, object>();
        // The option id is built from the amount, so 500 coins gives Coins500; LivesBought builds
        // Lives plus the count the same way.
        data.Add("Option", "Coins" + option.CoinsGained);
        data.Add("GemCost", option.GemCost);
        data.Add("CoinsGained", option.CoinsGained);
        Emit(name, data);
    }

    public static void ReportLivesBought(Market.LifeBuyOption option) {
        var name = "LivesBought";
        var data = new Dictionary<string, object>();
        data.Add("Option", "Lives" + option.LivesGained);
        data.Add("GemCost", option.GemCost);
        data.Add("LivesGained", option.LivesGained);
        Emit(name, data);
    }

    public static void ReportJarBought(Market.JarBuyOption option, bool wasDuplicate) {
        var name = "JarBought";
        var data = new Dictionary<string, object>();
        data.Add("Option", option.InternalId);
        // Only the field matching the cost's currency carries the price: a 30-gem jar gives
        // CoinCost 0 and GemCost 30, and any other currency gives 0 for both.
        data.Add("CoinCost", option.Cost.Currency == Currencies.Coins ? option.Cost.Count : 0);
        data.Add("GemCost", option.Cost.Currency == Currencies.Gems ? option.Cost.Count : 0);
        data.Add("WasDuplicate", wasDuplicate);
        Emit(name, data);
    }
    
    public static void ReportPremiumSlotBought(int gemCost) {
        var name = "PremiumSlotBought";
        var data = new Dictionary<string, object>();
        data.Add("GemCost", gemCost);
        Emit(name, data);
    }

    public static void ReportMainlineQuestSkipBought(int gemCost) {
        var name = "MainlineQuestSkipBought";
        var data = new Dictionary<string, object>();
        data.Add("GemCost", gemCost);
        Emit(name, data);
    }

    public static void ReportAccountLeveledUp(int levelIndex) {
        var name = "AccountLeveledUp";
        var data = new Dictionary<string, object>();
        Emit(name, data);
    }

    public static void ReportQuestCompleted(Quest quest) {
        var name = "QuestTargetCompleted";
        var data = new Dictionary<string, object>();
        data.Add("InstanceId", quest.InstanceId ?? string.Empty);
        data.Add("Quest", quest.name);
        Emit(name, data);
    }

    public static void ReportLevelCapRaised(Character character, int coinCost, int resultingLevelCap) {
        var name = "LevelCapRaised";
        var data = new Dictionary<string, object>();
        data.Add("Character", character.name);
        data.Add("CoinCost", coinCost);
        data.Add("ResultingLevelCap", resultingLevelCap);
        Emit(name, data);
    }
}
