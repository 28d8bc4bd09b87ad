using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class JobTests : GameTest
{
    [Fact]
    public void BootLoadsBattleAFrameLaterAndLogsTheFirstOpenOnce()
    {
        new Player("Boot");
        // RunFrame swaps scenes only at its start, so the Battle load that Boot asks for takes
        // effect when the second frame begins: Boot is still current after the first frame.
        Engine.RunFrame(Player.Step);
        Assert.Equal("Boot", Engine.SceneName);
        Engine.RunFrame(Player.Step);
        Assert.Equal("Battle", Engine.SceneName);
        // A second boot on the same prefs file must not log first_open_game again, so one count
        // covers both boots.
        new Player("Boot");
        Assert.Equal(1, Count(Log, "[Analytics] first_open_game"));
    }

    [Fact]
    public void HomePlayLoadsBattle()
    {
        var player = new Player("Home");
        // SceneName already reads Battle when Press returns, so the press must also run the frame
        // in which the requested load is applied.
        Assert.Null(player.Press("play"));
        Assert.Equal("Battle", Engine.SceneName);
    }

    [Fact]
    public void ARoundStartsWaitingForATapWithTheBannerFromTheFourthRound()
    {
        Setting.SetRecord(50);
        for (var round = 1; round <= 4; round++)
        {
            var screen = new Player("Battle").Show();
            Assert.Contains("score: 0 | record: 50 | start: Tap to start", screen);
            Assert.Matches("next: [0-9]+", screen);
            Assert.Equal(round, Setting.GetPlayCount());
            // The banner shows only once the play count reaches 4, so rounds 1 to 3 expect false
            // and round 4 expects true.
            Assert.Equal(round >= 4, AdCtrl.Instance.bannerShowing);
            Assert.True(AdCtrl.Instance.IsRewardedVideoAvaiable());
            // A watched video must leave one available, because the next round checks
            // IsRewardedVideoAvaiable before showing another.
            AdCtrl.Instance.ShowRewardVideo();
        }
    }

    [Fact]
    public void ShotsLandInTheTappedColumnOneUnderAnother()
    {
        var player = new Player("Battle");
        Shoot(player, 2, 2);
        Assert.DoesNotContain("Tap to start", player.Show());
        Assert.Equal(new[] { null, null, "2", null, null }, player.Board()[0]);
        // A second tile in the same column stacks below the first, in row 1, instead of replacing
        // it.
        Shoot(player, 4, 2);
        Assert.Equal("4", Cell(player, 1, 2));
        Assert.NotNull(Next());
    }

    [Fact]
    public void EqualNeighboursMergeAndTheScoreAndRecordRise()
    {
        var player = new Player("Battle");
        // Two 8s side by side, in columns 0 and 1, merge into one 16 that stays in column 1,
        // leaving a single row; with empty prefs the record rises from 0 to 16 along with the
        // score.
        Shoot(player, 8, 0);
        Shoot(player, 8, 1);
        var screen = player.Show();
        Assert.Equal(new[] { null, "16", null, null, null }, player.Board().Single());
        Assert.Contains("score: 16 | record: 16", screen);
        Assert.Contains("points: +16", screen);
        Assert.Contains("[Audio] merge", Log);
        player.Press("pause");
        // Restarting from the pause dialog resets the score but keeps the record of 16.
        player.Press("restart");
        Assert.Contains("score: 0 | record: 16", player.Show());
    }

    [Fact]
    public void TheBoardReachingTheLineOffersAContinueThenEndsTheRound()
    {
        var player = new Player("Battle");
        // RunUntil checks every half second, for up to 60 seconds, until the board reaches the
        // line and the continue offer shows; closing it then ends the round at score 0.
        Shoot(player, 2, 2);
        Assert.True(RunUntil(player, "on show: continue dialog", 60));
        player.Run(2);
        Assert.Null(player.Press("close"));
        player.Run(1);
        Assert.Contains("game over score: 0", player.Show());
        Assert.Contains("[Analytics] game_score score=0 used_continue=0", Log);

        player.Press("restart");
        Shoot(player, 8, 2);
        Shoot(player, 8, 2);
        Assert.True(RunUntil(player, "on show: continue dialog", 60));
        // Nothing is pressed here: the continue offer gives way to the game over dialog by itself
        // within 13 seconds.
        Assert.True(RunUntil(player, "on show: game over dialog", 13));
        player.Run(1);
        Assert.Contains("game over score: 16", player.Show());

        player.Press("restart");
        player.Shoot(2);
        Assert.True(RunUntil(player, "on show: continue dialog", 60));
        player.Run(2);
        // Watching the video continues the round, and the round's end is then logged with
        // used_continue=1.
        player.Press("watch");
        player.Shoot(2);
        Assert.True(RunUntil(player, "on show: game over dialog", 60));
        Assert.Contains("used_continue=1", Log);
    }

    [Fact]
    public void AWatchedVideoContinuesTheRoundAndWithoutOneTheNoticeShows()
    {
        var player = new Player("Battle");
        foreach (var number in new[] { 2, 4, 2 })
            Shoot(player, number, 0);
        Assert.True(RunUntil(player, "on show: continue dialog", 60));
        player.Run(2);
        player.Press("watch");
        var screen = player.Show();
        Assert.Contains("[Ads] rewarded video shown", Log);
        Assert.DoesNotContain("continue dialog", screen);
        Assert.Contains("start: Tap to start", screen);
        Assert.Equal(new[] { "2", "4", "2" }, player.Board().Select(row => row[0]));
        // After the watched video the board is back at its start height and waits for a tap, so 5
        // more seconds do not move it.
        Assert.Equal(Scenes.BoardStartY, BattleCtrl.Instance.boardTrans.position.y);
        player.Run(5);
        Assert.Equal(Scenes.BoardStartY, BattleCtrl.Instance.boardTrans.position.y);

        player.Press("pause");
        player.Press("restart");
        var rewarded = 0;
        // After a restart, one direct video call raises the rewarded event once; the next watch
        // press shows the no-video notice and leaves the continue dialog open.
        EventCtrl.Instance.AddListener("VideoAdsRewarded", (sender, data) => rewarded++);
        AdCtrl.Instance.ShowRewardVideo();
        Assert.Equal(1, rewarded);
        player.Shoot(2);
        Assert.True(RunUntil(player, "on show: continue dialog", 60));
        player.Run(2);
        player.Press("watch");
        screen = player.Show();
        Assert.Contains("no ads text: No video to show now", screen);
        Assert.Contains("on show: continue dialog", screen);
    }

    [Fact]
    public void MakingTheNextThousandsPausesForCongratulations()
    {
        var player = new Player("Battle");
        Shoot(player, 1024, 0);
        Shoot(player, 1024, 1);
        var screen = player.Show();
        Assert.Contains("congrats text: Congratulations! You have achieved 2048.", screen);
        Assert.Contains("on show: congrats dialog", screen);
        var y = BattleCtrl.Instance.boardTrans.position.y;
        player.Run(3);
        Assert.Equal(y, BattleCtrl.Instance.boardTrans.position.y);
        player.Press("ok");
        Assert.Contains("start: Tap to start", player.Show());

        // The earlier 2048 sits in column 1, so a 2048 shot into column 2 merges with it into 4096
        // and the congratulations come again.
        Shoot(player, 2048, 2);
        Assert.Contains("You have achieved 4096.", player.Show());
        // Closing an interstitial also dismisses the congratulations dialog and returns to the tap
        // prompt.
        AdCtrl.Instance.ShowInterstitial();
        Assert.DoesNotContain("congrats dialog", player.Show());
        Assert.Contains("start: Tap to start", player.Show());
    }

    [Fact]
    public void TheGameOverDialogShowsAnAdOrTheRatePromptAndBackRestarts()
    {
        // Count 2 becomes 3 when the scene opens. The first game over shows no interstitial and
        // back starts a round at count 4, where one shows. After the next back, at count 5,
        // removing ads stops any more.
        Setting.SetPlayCount(2);
        var player = new Player("Battle");
        EndRound(player);
        Assert.DoesNotContain("interstitial shown", Log);
        player.Execute("back");
        Assert.Equal(4, Setting.GetPlayCount());
        EndRound(player);
        Assert.Equal(1, Count(Log, "interstitial shown"));
        player.Execute("back");
        Purchaser.Instance.SetBoughtRemoveAdsForTest(true);
        EndRound(player);
        Assert.Equal(1, Count(Log, "interstitial shown"));

        // Count 9 plus back gives 10, where the rate prompt shows instead of an interstitial; back
        // on the prompt leaves the count at 10, so no round starts.
        Setting.SetPlayCount(9);
        player.Execute("back");
        EndRound(player);
        Assert.Contains("rate dialog", player.Show());
        Assert.Equal(1, Count(Log, "interstitial shown"));
        player.Execute("back");
        Assert.Equal(10, Setting.GetPlayCount());
    }

    [Fact]
    public void PauseFreezesTheBoardAndTheSoundSettingIsKept()
    {
        var player = new Player("Battle");
        Shoot(player, 2, 2);
        Assert.Contains("[Audio] shoot", Log);
        player.Press("pause");
        var y = BattleCtrl.Instance.boardTrans.position.y;
        player.Run(5);
        Assert.Equal(y, BattleCtrl.Instance.boardTrans.position.y);
        Assert.Contains("on show: pause dialog, sound on", player.Show());
        player.Press("sound");
        Assert.Contains("on show: pause dialog, sound off", player.Show());
        player.Press("resume");
        player.Run(1);
        Assert.True(BattleCtrl.Instance.boardTrans.position.y < y);

        var sounds = Count(Log, "[Audio]");
        Shoot(player, 2, 2);
        Assert.Equal("4", Cell(player, 0, 2));
        Assert.Equal(sounds, Count(Log, "[Audio]"));
        player.Press("pause");
        player.Press("restart");
        player.Press("pause");
        Assert.Contains("sound off", player.Show());
    }

    [Fact]
    public void TheRatePromptOpensTheStoreOrStopsOrWaits()
    {
        Setting.SetPlayCount(9);
        var player = new Player("Battle");
        EndRound(player);
        player.Press("rate");
        Assert.Contains("[Application] open market://details?id=", Log);
        Assert.DoesNotContain("rate dialog", player.Show());
        Setting.SetPlayCount(19);
        player.Execute("back");
        EndRound(player);
        Assert.DoesNotContain("rate dialog", player.Show());

        // From fresh prefs, rounds end at counts 10, 20, 30 and 40. The prompt shows on the first
        // three and offers never only on the third; after never it stops. On the fourth pass never
        // is pressed with no prompt shown, and the game over dialog must remain.
        EmptyPrefs();
        for (var showing = 1; showing <= 4; showing++)
        {
            Setting.SetPlayCount(showing * 10 - 1);
            player = new Player("Battle");
            EndRound(player);
            var screen = player.Show();
            Assert.Equal(showing < 4, screen.Contains("rate dialog"));
            Assert.Equal(showing == 3, screen.Contains("never"));
            player.Press(showing < 3 ? "later" : "never");
            Assert.DoesNotContain("rate dialog", player.Show());
            Assert.Contains("game over dialog", player.Show());
        }
    }

    [Fact]
    public void AClosedInterstitialIsReplacedAndAPurchaseHidesTheBanner()
    {
        Setting.SetPlayCount(3);
        new Player("Battle");
        var closed = 0;
        EventCtrl.Instance.AddListener("InterstitialAdClosed", (sender, data) => closed++);
        // Before any interstitial the time since the last one is over a million; after one, the
        // closed event fires once, another is loaded and the time restarts near 0.
        Assert.True(AdCtrl.Instance.GetTimeFromLastShowInterstitial() > 1e6);
        AdCtrl.Instance.ShowInterstitial();
        Assert.Equal(1, closed);
        Assert.True(AdCtrl.Instance.IsInterstitialLoaded());
        Assert.InRange(AdCtrl.Instance.GetTimeFromLastShowInterstitial(), 0, 5);

        Assert.True(AdCtrl.Instance.bannerShowing);
        EventCtrl.Instance.TriggerEvent("PurchaseFinish", null, new Purchaser.PurchaseFinishEventData { success = false });
        Assert.True(AdCtrl.Instance.bannerShowing);
        EventCtrl.Instance.TriggerEvent("PurchaseFinish", null, new Purchaser.PurchaseFinishEventData { success = true });
        Assert.False(AdCtrl.Instance.bannerShowing);
    }

    [Fact]
    public void ATileShowsItsDigitsAndTheBackgroundOfItsValue()
    {
        var player = new Player("Battle");
        var next = Next();
        // 8192 is shown in digits but borrows the 2048 background, while 64 has a background of
        // its own.
        next.SetNumber(8192);
        Assert.Contains("next: 8192", player.Show());
        Assert.Equal("tile 2048", next.GetComponent<SpriteRenderer>().sprite.name);
        next.SetNumber(64);
        Assert.Contains("next: 64", player.Show());
        Assert.Equal("tile 64", next.GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void EffectsReachTheirTargetsAndStopWithTheirObject()
    {
        var player = new Player("Battle");
        var battle = BattleCtrl.Instance;
        var button = Object.FindObjectsOfType<Image>().Single(i => i.gameObject.name == "pause").gameObject;
        var scaled = false;
        ActionUtil.FadeUI(battle, button, 0.5f, 0.25f);
        ActionUtil.MoveGameObject(battle, button, new Vector3(1, 2, 0), 0.5f);
        ActionUtil.Scale(battle, button, new Vector3(2, 2, 2), 0.5f, () => scaled = true);
        player.Run(0.6f);
        Assert.Equal(0.25f, button.GetComponent<Image>().color.a);
        Assert.Equal(2f, button.transform.position.y);
        Assert.True(scaled);
        // A one-second scale back to 1 is half done when the battle object, passed as the effect's
        // first argument, is deactivated. The button's scale then freezes between 1.1 and 1.9, so
        // effects stop with that object, not with the button.
        ActionUtil.Scale(battle, button, Vector3.one, 1);
        player.Run(0.5f);
        battle.gameObject.SetActive(false);
        var scale = button.transform.localScale.x;
        player.Run(1);
        Assert.Equal(scale, button.transform.localScale.x);
        Assert.InRange(scale, 1.1f, 1.9f);

        var hand = new GameObject("hand");
        // The hand starts inactive so that AddComponent does not wake HandTapAnimCtrl before its
        // three renderers are assigned; SetActive(true) wakes it afterwards.
        hand.SetActive(false);
        var anim = hand.AddComponent<HandTapAnimCtrl>();
        anim.hand = hand.AddComponent<SpriteRenderer>();
        anim.handTap = new GameObject("tap").AddComponent<SpriteRenderer>();
        anim.circle = new GameObject("circle").AddComponent<SpriteRenderer>();
        hand.SetActive(true);
        anim.Show();
        player.Run(0.1f);
        Assert.Equal(new[] { 0f, 1f }, new[] { anim.hand.color.a, anim.handTap.color.a });
        player.Run(0.2f);
        Assert.Equal(new[] { 1f, 0f }, new[] { anim.hand.color.a, anim.handTap.color.a });
        anim.Stop();
        player.Run(1);
        Assert.Equal(new[] { 0f, 0f, 0f }, new[] { anim.hand.color.a, anim.handTap.color.a, anim.circle.color.a });
    }
}
