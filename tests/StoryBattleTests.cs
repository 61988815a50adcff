using System.Linq;
using GameServer;
using UIFrameWork;
using UnityEngine;
using Xunit;

/// <summary>
/// Story battles: a level played from the hub to its result screen, then the board's rules on
/// small boards (7×7, tile Id = row * 7 + column + 1) laid out through the battle screen's GAME_INFO.
/// </summary>
public class StoryBattleTests
{
    const string Tiles = "War_Panel/StoryPlay/MayUI/";
    // A win condition that never comes true (piece 1 kills piece 99) and never loses.
    const string Neutral = "3:1-99^1";
    static War_Data WD => Singleton<War_Data>.Instance;

    static void EnterFirstLevel()
    {
        Game.Start(loading: true);
        Game.Run(2);
        Game.Click("LoginUI/Login", 0.5f);
        Game.Click("Main_Panel/LevelView/Content/1", 0.5f);
        for (int i = 0; i < 3; i++)
            Game.Click("War_Panel/Talk_ALL");
    }

    static void WinFirstLevel()
    {
        EnterFirstLevel();
        Tap(15, 22);
        Tap(24);
    }

    /// <summary>A level on the battle screen (after Game.Start), entered as Replay enters one: no opening talk.</summary>
    static void Play(string chess, string conditions = Neutral, int step = 20, string mapBuff = null, string story = null, string finishTalk = null)
    {
        UIManager.instance.ShowUI("War_Panel");
        Game.Run(0.1f);
        EventCenter.Broadcast(eEventType.GAME_INFO, new SectionConfig
        {
            Id = 99, ChapterId = 1, Level = 1, Difficulty = 1, Name = "試煉", ConditionFinish = conditions,
            StoryCondition = story, Chess = chess, MapBuff = mapBuff, Step = step, ThreeStar = "1|2", FinishTalk = finishTalk
        }, false);
        Game.Run(0.1f);
    }

    /// <summary>Clicks the tiles in turn, then lets the animations play out.</summary>
    static void Tap(params int[] tiles)
    {
        foreach (int tile in tiles)
            Game.Click(Tiles + tile, 0.05f);
        Game.Run(3);
    }

    static int At(int tile)
    {
        Map_Button mb = WD.Map_ButtonList[tile - 1];
        return mb.HaveChess() ? mb.chess.Id : 0;
    }

    static float Hp(int tile) => WD.Map_ButtonList[tile - 1].chess.baseHp;

    static bool Won => Game.Active("GameResults_Panel/Win_Quan");
    static bool Lost => Game.Active("GameResults_Panel/Lose_Quan");

    [Fact]
    public void TheFirstLevelIsPlayedFromTheHubToAWinWithThreeStars()
    {
        Game.Start(loading: true);
        Game.Run(2);
        Game.Click("LoginUI/Login", 0.5f);
        Game.Click("Main_Panel/LevelView/Content/1", 0.5f);
        Assert.Equal(94, Game.Server.State.Physical);
        // The opening talk, a line a click; then the guide points at Liu Bei.
        Assert.Equal("天下大亂，黃巾四起。", Game.Text("War_Panel/Talk_ALL/Talk_Kuang/Talk_Npc_Talk"));
        for (int i = 0; i < 3; i++)
            Game.Click("War_Panel/Talk_ALL");
        Assert.False(Game.Active("War_Panel/Talk_ALL"));
        Assert.Equal("點擊劉備。", Game.Text("War_Panel/Newbie/Kuang/Info0"));
        Assert.Equal("5", Game.Text("War_Panel/BuNum"));

        Game.Click(Tiles + 15);
        Assert.Equal("劉備", Game.Text("War_Panel/ChessDataKuang/ChessDataName"));
        Assert.Equal("移動", Game.Text("War_Panel/Newbie/Kuang/TitleName"));
        Tap(22);
        Assert.Equal(1, At(22));
        Assert.Equal("4", Game.Text("War_Panel/BuNum"));
        Assert.Equal(WD.Map_ButtonList[21].transform.position, WD.Map_ButtonList[21].chess.transform.position);
        Tap(24);

        Assert.True(Won);
        Assert.False(Game.Active("War_Panel"));
        Assert.False(Game.Active("War_Panel/Newbie"));
        Assert.Equal(3, Game.Find("GameResults_Panel/AllStar").transform.Cast<Transform>().Count(s => s.gameObject.activeSelf));
        Assert.Equal("剩餘步數：3", Game.Text("GameResults_Panel/BuNum"));
        // finishLevel: a win with the challenge (fewer than two moves) and three stars.
        PlayerState state = Game.Server.State;
        Assert.True(state.Logs["1"].Finished);
        Assert.Equal(3, state.StoryScores[PlayerState.LevelId(1, 1, 1)]);
        Assert.Equal("銀兩  x200", Game.Text("GameResults_Panel/jiangli_what/jianglitext(Clone)/Text"));
        Assert.Equal(5200, Global_Data.Instance.myMoney);
        Assert.Equal("24:1", WD.endStatus);
        Game.NoErrors();
    }

    [Fact]
    public void LosingTheLeaderLosesTheLevelAndReplayStartsItAgain()
    {
        EnterFirstLevel();
        Tap(15, 16);
        // The rebel jumps over Liu Bei, who falls: the level can no longer be won.
        Tap(23, 9);
        Assert.True(Lost);
        Assert.False(Game.Active("GameResults_Panel/AllStar"));
        Assert.False(Game.Active("GameResults_Panel/Next"));
        Assert.True(Game.Server.State.Logs["1"].Finished);
        Assert.Equal(97, Game.Server.State.Physical);
        Assert.Empty(Game.Server.State.StoryScores);

        Game.Click("GameResults_Panel/Replay", 0.5f);
        Assert.True(Game.Active("War_Panel"));
        Assert.False(Game.Active("War_Panel/Talk_ALL"));
        Assert.Equal(1, At(15));
        Assert.Equal(10, At(23));
        Assert.Equal(2, WD.ChessList.Count);
        Assert.Equal(5, WD.NowStep);
        Game.NoErrors();
    }

    [Fact]
    public void TheResultScreenDoublesTheRewardLeadsToTheNextLevelAndBack()
    {
        WinFirstLevel();
        Game.Click("GameResults_Panel/FanBei", 0.5f);
        Assert.True(Game.Server.State.LastWin.Doubled);
        Assert.False(Game.Active("GameResults_Panel/FanBei"));
        Assert.True(Game.Active("BoxHave_PopUp"));

        Game.Click("GameResults_Panel/Next", 0.5f);
        Assert.True(Game.Active("War_Panel"));
        Assert.Equal("黃巾之亂", Game.Text("War_Panel/StoryName"));
        Assert.Equal(2, Game.Server.State.Logs.Values.Last().Level);

        Game.Click("War_Panel/Back");
        Assert.True(Game.Active("War_Panel/BackKuang"));
        Game.Click("War_Panel/BackKuang/NoBack");
        Assert.False(Game.Active("War_Panel/BackKuang"));
        Game.Click("War_Panel/Back");
        Game.Click("War_Panel/BackKuang/YesBack", 0.5f);
        Assert.True(Game.Active("Main_Panel"));
        Assert.False(Game.Active("War_Panel"));
        Game.NoErrors();
    }

    [Fact]
    public void PiecesMoveOneTileAcrossAndJumpOverAPieceOntoAFreeTile()
    {
        Game.Start();
        Play("25:1|26:10|27:10|32:10");
        Tap(25, 17);     // diagonal
        Tap(25, 26);     // onto a piece
        Tap(25, 27);     // over a piece onto a piece
        Tap(25, 11);     // over an empty tile
        Assert.Equal(1, At(25));
        Assert.Equal(20, WD.NowStep);

        Tap(25, 18);
        Assert.Equal(1, At(18));
        Assert.Equal(0, At(25));
        Assert.Equal(19, WD.NowStep);
        // Every piece is the player's: a rebel may jump a rebel.
        Tap(27, 25);
        Assert.Equal(10, At(25));
        Assert.Equal(0, At(26));
        Assert.Equal(18, WD.NowStep);
        Assert.Equal(3, WD.ChessList.Count);
        Game.NoErrors();
    }

    [Fact]
    public void AJumpedPieceLosesTheJumpersAttackAndFallsAtZero()
    {
        Game.Start();
        Play("22:1|23:11|29:2|30:11");
        Tap(22, 24);
        Assert.Equal(11, At(23));
        Assert.Equal(1, Hp(23));
        Assert.Equal("1", WD.Map_ButtonList[22].chess.HPText.text);
        Tap(22);
        Assert.Equal(0, At(23));
        Assert.Equal(1, WD.KillerDictionary[1][11]);
        // Guan Yu hits for 2.
        Tap(29, 31);
        Assert.Equal(0, At(30));
        Assert.Equal(1, WD.KillerDictionary[2][11]);
        Assert.Equal(2, WD.ChessList.Count);
        Game.NoErrors();
    }

    [Fact]
    public void ChainedJumpsAreFreeAndStepsRunOutOnlyWhenNoChainIsLeft()
    {
        Game.Start();
        Play("22:1|23:10|25:10|41:10", step: 1);
        Tap(22, 24);
        Assert.Equal(0, WD.NowStep);
        // No steps left, but Liu Bei can jump on: the level goes on, moves are refused.
        Assert.True(Game.Active("War_Panel"));
        Tap(17);
        Assert.Equal(1, At(24));
        Tap(24, 26);
        Assert.Equal(1, At(26));
        Assert.Equal(0, WD.NowStep);
        Assert.Equal(1, WD.Now_Player.DoubleJump);
        Assert.Equal(2, WD.MaxDoubleJump);
        Assert.True(Lost);
        Assert.Equal("剩餘步數：0", Game.Text("GameResults_Panel/BuNum"));
        Game.NoErrors();
    }

    [Fact]
    public void TypeBuffsPinPiecesAndGuardThemFromJumps()
    {
        Game.Start();
        Play("1:1|2:20|8:1|9:21|15:1|16:22|22:1|23:23|36:1|37:24");
        // Rock: stays, and cannot be jumped.
        Tap(2, 3);
        Tap(1, 3);
        Assert.Equal(20, At(2));
        Assert.Equal(1, At(1));
        // Fence: stays; jumped over, it takes no hit.
        Tap(9, 10);
        Tap(8, 10);
        Assert.Equal(21, At(9));
        Assert.Equal(1, At(10));
        // Camp: stays, but a jump breaks it.
        Tap(16, 17);
        Tap(15, 17);
        Assert.Equal(0, At(16));
        // Bridge: moves, and is crossed without a hit.
        Tap(22, 24);
        Assert.Equal(23, At(23));
        Tap(23, 22);
        Assert.Equal(23, At(22));
        // Iron guard: cannot be jumped.
        Tap(36, 38);
        Assert.Equal(1, At(36));
        Assert.Equal(24, At(37));
        Assert.Contains("Tips: 該棋子無法被吞併", Game.Logs);
        Game.NoErrors();
    }

    [Fact]
    public void ValueBuffsDecideWhenAPieceMayBeCaptured()
    {
        // Chief (1): only once no rebel is left.
        Game.Start();
        Play("23:30|24:1|26:10|27:3");
        Tap(24, 22);
        Assert.Equal(30, At(23));
        Tap(27, 25);
        Tap(24, 22);
        Assert.Equal(0, At(23));
        // Veteran (2): only after it has made a capture itself.
        Play("23:31|24:3");
        Tap(24, 22);
        Assert.Equal(31, At(23));
        Tap(23, 25);
        Assert.Equal(1, Hp(24));
        Tap(24, 26);
        Assert.Equal(0, At(25));
        // A veteran of strongmen: taking a rebel does not count.
        Play("22:3|23:10|25:1");
        Chess zhangFei = WD.Map_ButtonList[21].chess;
        zhangFei.BuffList.Add(ValueBuffFactory.Create(zhangFei, "2:11^1"));
        Tap(22, 24);
        Tap(25, 23);
        Assert.Equal(1, At(25));
        // Believer (5): jumping Zhang Jiao kills the jumper.
        Play("22:34|23:12");
        Tap(22, 24);
        Assert.Equal(0, At(22));
        Assert.Equal(3, Hp(23));
        // Hua Xiong (6): only Guan Yu defeats him.
        Play("22:1|23:35|30:2");
        Tap(22, 24);
        Assert.Equal(35, At(23));
        Tap(30, 16);
        Assert.Equal(0, At(23));
        // Recruit (12): crosses a strongman only after a capture.
        Play("22:41|23:11|29:10");
        Tap(22, 24);
        Assert.Equal(2, Hp(23));
        Tap(22, 36);
        Tap(29);
        Tap(22);
        Tap(24);
        Assert.Equal(1, Hp(23));
        Game.NoErrors();
    }

    [Fact]
    public void ValueBuffsChangeAndRemovePiecesAfterCapturesAndFalls()
    {
        // Deserter (4) breaks when no rebel is left.
        Game.Start();
        Play("22:1|23:10|28:33");
        Tap(22, 24);
        Assert.Equal(0, At(28));
        // Banner (7): Liu Bei takes it and every rebel falls, counted as his.
        Play("22:1|23:36|40:10|48:10");
        Tap(22, 24);
        Assert.Equal(0, At(40) + At(48));
        Assert.Equal(2, WD.KillerDictionary[1][10]);
        // Commander (9): a rebel takes his tile when he falls.
        Play("22:1|23:38");
        Tap(22, 24);
        Assert.Equal(10, At(23));
        // Adviser (10): a capture turns the rebel next to him into a fence for one step.
        Play("22:39|23:10|31:10");
        Tap(22, 24);
        Assert.Equal(21, At(31));
        Tap(24, 25);
        Assert.Equal(10, At(31));
        // Berserker (11) falls after two captures; volunteer (15) becomes a veteran.
        Play("22:40|23:10|25:10");
        Tap(22, 24);
        Assert.Equal(40, At(24));
        Tap(26);
        Assert.Equal(0, At(26));
        Play("22:42|23:10|25:10");
        Tap(22, 24);
        Tap(26);
        Assert.Equal(43, At(26));
        // Zhang Bao (16): when he falls every rebel surrenders.
        Play("22:1|23:44|40:10|48:10");
        Tap(22, 24);
        Assert.Equal(45, At(40));
        Assert.Equal(45, At(48));
        Game.NoErrors();
    }

    [Fact]
    public void ValueBuffsTieMovesToANeighbourOrToThePiecesLeft()
    {
        // Militia (3) moves only next to Liu Bei.
        Game.Start();
        Play("25:32|19:1");
        Tap(25, 24);
        Assert.Equal(32, At(25));
        Tap(25, 26);
        Assert.Equal(32, At(26));
        // Ambush (8) moves once three pieces are left.
        Play("22:37|24:1|25:10|40:10");
        Tap(22, 15);
        Assert.Equal(37, At(22));
        Tap(24, 26);
        Tap(22, 15);
        Assert.Equal(37, At(15));
        Game.NoErrors();
    }

    [Fact]
    public void MapTrapsActOnThePiecesThatEnterOrLeaveThem()
    {
        // Teleport pads (1).
        Game.Start();
        Play("15:1", mapBuff: "22:1|28:1");
        Tap(15, 22);
        Assert.Equal(1, At(28));
        Assert.Equal(WD.Map_ButtonList[27].transform.position, WD.Map_ButtonList[27].chess.transform.position);
        // A refused jump enters no tile: the fire beyond stays cold.
        Play("23:1|24:24|27:10", mapBuff: "25:5");
        Tap(23, 25);
        Assert.Equal(10, At(27));
        // Mud (2) ends a chain, and leaving it costs a step more.
        Play("22:1|23:10|25:10", mapBuff: "24:2");
        Tap(22, 24);
        Tap(26);
        Assert.Equal(17, WD.NowStep);
        // Fuse (3) blows up the powder kegs (4) and whatever stands on them.
        Play("23:1|40:10|41:3", mapBuff: "24:3|40:4|41:4");
        Tap(23, 24);
        Assert.Equal(0, At(40) + At(41));
        // Fire (5) burns the line ahead.
        Play("23:1|26:10|28:3|31:10", mapBuff: "24:5");
        Tap(23, 24);
        Assert.Equal(0, At(26) + At(28));
        Assert.Equal(10, At(31));
        // Current (6): the piece may leave only the arrow's way (up).
        Play("23:1", mapBuff: "24:6:0:1");
        Tap(23, 24);
        Tap(25);
        Assert.Equal(1, At(24));
        Tap(24, 17);
        Assert.Equal(1, At(17));
        // Trap (7) blows up the charges (8) and opens its next stage.
        Play("23:1|40:10", mapBuff: "24:7|40:8|41:8#47:5");
        Tap(23, 24);
        Assert.Equal(0, At(40));
        Assert.Empty(WD.Map_ButtonList[23].BuffList);
        Assert.Empty(WD.Map_ButtonList[40].BuffList);
        Assert.IsType<Buff_MapEffect_5>(WD.Map_ButtonList[46].BuffList.Single());
        // A long press shows a tile's trap.
        Map_Button mb = WD.Map_ButtonList[46];
        mb.OnPointerDown(null);
        Game.Run(0.8f);
        mb.OnPointerUp(null);
        Assert.Equal(GameConfigDataBase.GetConfigData<buff.MapConfig>("5").Info, Game.Text("War_Panel/TipBG/TipBG_Kuang/TipBG_Info2"));
        Game.NoErrors();
    }

    [Fact]
    public void EachConditionKindDecidesTheLevelAndItsChallenges()
    {
        // Wipe out all but the listed pieces (1).
        Game.Start();
        Play("22:1|23:10|40:10", "1:1.10*1");
        Tap(22, 24);
        Assert.True(Won);
        // Stand on a tile (2).
        Play("4:1", "2:(1)-(5)");
        Tap(4, 5);
        Assert.True(Won);
        // Kill a number (3), with the challenges: kills (1), side by side (2), own moves (3), all moves (4).
        Play("22:1|23:10|25:10|33:3", "3:1-10^2:擊破黃巾", story: "1:1>10-1:擊破一隻黃巾|2:1-3:與張飛並肩|3:1-1:劉備不移動");
        Assert.Equal("擊破黃巾", Game.Text("War_Panel/MissionKuang/GuangKaInfo"));
        Assert.Equal("與張飛並肩", Game.Text("War_Panel/MissionKuang/TiaoZhanInfo/TiaoZhan2"));
        Tap(22, 24);
        Assert.Equal("擊破黃巾 (1/2)", Game.Text("War_Panel/MissionKuang/GuangKaInfo"));
        Assert.Equal("已完成", Game.Text("War_Panel/MissionKuang/TiaoZhanInfo/TiaoZhan1/Progress"));
        Assert.Equal("未完成", Game.Text("War_Panel/MissionKuang/TiaoZhanInfo/TiaoZhan2/Progress"));
        Tap(26);
        Assert.Equal("已完成", Game.Text("War_Panel/MissionKuang/TiaoZhanInfo/TiaoZhan2/Progress"));
        Assert.True(Won);
        Assert.True(WD.StoryConditionList[2].GetFinish());
        Play("22:1", story: "3:1-1:劉備不移動|4:2:少於兩步");
        Tap(22, 23);
        Assert.Equal("（0/1）", Game.Text("War_Panel/MissionKuang/TiaoZhanInfo/TiaoZhan1/Progress"));
        Assert.Equal("（1/2）", Game.Text("War_Panel/MissionKuang/TiaoZhanInfo/TiaoZhan2/Progress"));
        Assert.False(WD.StoryConditionList[0].GetFinish());
        Assert.True(WD.StoryConditionList[1].GetFinish());
        Game.NoErrors();
    }

    [Fact]
    public void SilkBagsTakeAPieceOffOrFreeAPinnedOne()
    {
        Game.Start(loading: true);
        Game.Run(2);
        Game.Click("LoginUI/Login", 0.5f);
        Play("22:1|23:10|30:20");
        Game.Server.State.Tip[0] = 2;
        Global_Data.Instance.SilkBagMoney[0] = 2;
        Global_Data.Instance.SilkBagMoney[1] = 1;
        Game.Click("War_Panel/Jin");
        Game.Click("War_Panel/SilkBag/Use/SilkBag1");
        Assert.Equal("請選擇棋子", Game.Text("War_Panel/AllMask/SilkTips"));
        Tap(23);
        Assert.Equal(0, At(23));
        Assert.Equal(1, Game.Server.State.Tip[0]);
        Assert.Equal(1, Global_Data.Instance.SilkBagMoney[0]);
        Assert.False(Game.Active("War_Panel/AllMask"));

        Game.Click("War_Panel/Jin");
        Game.Click("War_Panel/SilkBag/Use/SilkBag2");
        Tap(22);
        Assert.True(Game.Active("War_Panel/AllMask"));
        Tap(30);
        Assert.Equal(1, WD.WP.UseSilkBagIndex);
        Tap(30, 31);
        Assert.Equal(20, At(31));
        Game.NoErrors();
    }

    [Fact]
    public void PiecesTalkWhenSomeoneComesNearAndTheLevelClosesWithItsTalk()
    {
        Game.Start();
        Play("22:1|24:3:4", "2:(1)-(23)", finishTalk: "5");
        Tap(22, 23);
        Assert.Equal("大哥，俺來助你！", Game.Text("War_Panel/Talk_ALL/Talk_Kuang/Talk_Npc_Talk"));
        Assert.True(WD.MapLock);
        Game.Click("War_Panel/Talk_ALL", 1);
        Assert.Equal("黃巾已平，百姓可安。", Game.Text("War_Panel/Talk_ALL/Talk_Kuang/Talk_Npc_Talk"));
        Assert.False(Won);
        Game.Click("War_Panel/Talk_ALL", 1);
        Assert.True(Won);
        Game.NoErrors();
    }
}
