using System.Collections.Generic;
using System.Linq;
using GameServer;
using UIFrameWork;
using UnityEngine;
using Xunit;

/// <summary>
/// Biography battles: a stage played from the biography screen against the robot to its result,
/// then the mode's rules on small 7×7 boards (tile Id = row * 7 + column + 1) laid out through the
/// battle screen's LIEZHUANGAME_INFO: the player's generals (War_Data.ShangZhenList) on the Hero
/// tiles, the robot's pieces (LieZhuanSoldierConfig rows) on the Enemy tiles.
/// </summary>
public class BiographyBattleTests
{
    const string Tiles = "War_Panel/StoryPlay/MayUI/";
    const string Pk = "War_Panel/AllPKPlayButton/";
    const string Zhao = "War_Panel/ZhaoBG/";
    const string Books = "LieZhuan_Panel/BookPageView/Viewport/Content/";
    static War_Data WD => Singleton<War_Data>.Instance;

    /// <summary>Signs in (after before has set up the server's player) and plays to level 3, where the biography and the line-up open.</summary>
    static void SignIn(System.Action<PlayerState> before = null)
    {
        Game.Start(loading: true);
        before?.Invoke(Game.Server.State);
        Game.Run(2);
        Game.Click("LoginUI/Login", 0.5f);
        Game.PlayToLevelThree();
    }

    /// <summary>
    /// A stage on the battle screen (after Game.Start), generals by HeroConfig Id (1 劉備 100/300,
    /// 2 司馬懿 90/280). In enemy, S stands for 鮮卑騎兵 (soldier 30/100), C for 鮮卑頭領 (general
    /// 60/180, skill 8). No piece crits.
    /// </summary>
    static void Stage(string heroTiles, string enemy, params int[] heroes)
    {
        WD.ShangZhenList = heroes.Select(id => new HeroData { Id = id, camp = 1 }).ToList();
        for (int i = 0; i < WD.ShangZhenIndex.Count; i++)
            WD.ShangZhenIndex[i] = i < heroes.Length ? heroes[i] : 0;
        UIManager.instance.ShowUI("War_Panel");
        Game.Run(0.1f);
        EventCenter.Broadcast(eEventType.LIEZHUANGAME_INFO, new LieZhuanConfig
        {
            Id = 1, Name = "試煉", ChapterId = 1, Level = 1, Difficulty = 1, Hero = heroTiles,
            Enemy = enemy.Replace(":S", ":310100101").Replace(":C", ":310100102")
        }, 1);
        Game.Run(0.1f);
        foreach (Chess chess in WD.ChessList)
            chess.criticalStrikeRate = 0;
    }

    /// <summary>Clicks the tiles in turn, then lets the animations play out.</summary>
    static void Tap(params int[] tiles)
    {
        foreach (int tile in tiles)
            Game.Click(Tiles + tile, 0.05f);
        Game.Run(2);
    }

    static Chess At(int tile) => WD.Map_ButtonList[tile - 1].chess;

    /// <summary>The pieces by tile, "25=P300" (P the player's, E the robot's, * with a buff); "7=*" a tile with a buff.</summary>
    static string Board()
    {
        List<string> cells = new List<string>();
        foreach (Map_Button mb in WD.Map_ButtonList)
        {
            if (mb.HaveChess())
                cells.Add(mb.Id + "=" + (mb.chess.myLord == WD.PlayerList[0] ? "P" : "E") + mb.chess.getHP() + (mb.chess.BuffList.Count > 0 ? "*" : ""));
            else if (mb.BuffList.Count > 0)
                cells.Add(mb.Id + "=*");
        }
        return string.Join(" ", cells);
    }

    static void OpenSkill(int general = 0)
    {
        Game.Click(Pk + "PKshu");
        Game.Click("War_Panel/ShuBG/ShuSoldierView/Viewport/Content/" + general);
    }

    static void Pass(float robot = 12)
    {
        Game.Click(Pk + "PKPass");
        Game.Run(robot);
    }

    static void Tip(string message) => Assert.Equal(message, Game.Text("Tips/Text"));

    [Fact]
    public void AStageIsPlayedFromTheBiographyScreenAgainstTheRobotToAWin()
    {
        SignIn();
        Game.Click("Main_Panel/LieZhuan", 0.5f);
        Game.Click(Books + "Book1", 0.5f);
        Random.InitState(1);
        int money = Global_Data.Instance.myMoney;
        Game.Click("LieZhuan_Panel/NewPageView/TiaoZhan", 0.5f);
        // 劉備 from the line-up on the stage's first Hero tile, with his HeroConfig stats and skill.
        Assert.Equal("九原從軍", Game.Text("War_Panel/StoryName"));
        Assert.Equal("11=E180 18=E100 32=E100 39=P300", Board());
        Assert.Equal("劉備", At(39).NPC_Name.text);
        Assert.Equal(100, At(39).baseAttack);
        Assert.Equal(7, At(39).myJiNeng.Id);
        Assert.Equal("第1回合", Game.Text(Pk + "RoundText"));
        Assert.Equal("我方回合", Game.Text(Pk + "PassEffect/PassEffectText"));
        Assert.Equal("行動力 3", Game.Text(Pk + "PowerText"));
        Assert.False(Game.Active("War_Panel/BuNum"));

        // A jump over an enemy hits it (the soldier falls) and gives anger; a move costs Power too.
        Tap(39, 25);
        Tap(26);
        Assert.Equal("11=E180 18=E100 26=P300", Board());
        Assert.Equal("20/100", Game.Text(Pk + "PKshu/PKshuNum"));
        Assert.Equal(0.2f, Game.Find(Pk + "PKshu/PKshuEffect").GetComponent<PixelBoDong>().HPrecent);
        Assert.Equal("行動力 1", Game.Text(Pk + "PowerText"));

        Game.Click(Pk + "PKPass");
        Assert.Equal("敵方回合", Game.Text(Pk + "PassEffect/PassEffectText"));
        Game.Run(12);
        // The robot's general used its skill (cool-down 3, one turn gone), its pieces came at 劉備,
        // and the turn came back with fresh Power.
        Assert.Equal("我方回合", Game.Text(Pk + "PassEffect/PassEffectText"));
        Assert.Equal("第2回合", Game.Text(Pk + "RoundText"));
        Assert.Equal("行動力 3", Game.Text(Pk + "PowerText"));
        Assert.Equal("26=P156 27=E180 33=E100", Board());
        Assert.Equal(2, At(27).JiNengCDindex);

        // 劉備 heals himself, hits the general, raids it to hit it again, and takes the last soldier.
        OpenSkill();
        Tap(26);
        Game.Run(4);
        Assert.Equal("26=P300 27=E180 33=E100", Board());
        Tap(26, 28);
        Game.Click(Pk + "QiXiOpen");
        Tap(27);
        Tap(28, 26);
        // The win's experience takes the player to level 4.
        PlayerState state = Game.Server.State;
        state.Exp = 290;
        Tap(40);
        Assert.False(Game.Active("War_Panel"));
        Assert.True(Game.Active("LieZhuan_Panel/NewPageView/Viewport/Content/0/Stars/Star1"));
        Tip("列傳勝利");
        Assert.True(state.Logs[WD.liezhuanLogId].Finished);
        Assert.Equal(1, state.LieZhuanScores[PlayerState.LevelId(1, 1, 1)]);
        // The reply is credited: the win's money, and the level-up card.
        Assert.Equal(money + 200, Global_Data.Instance.myMoney);
        Assert.Equal("3              4", Game.Text("LevelUp_PopUp/Kuang/dengjiNum"));
        Assert.Equal(4, Global_Data.Instance.level);
        Game.NoErrors();
    }

    [Fact]
    public void TheSecondBookHoldsNineStagesWhoseEnemyGeneralCastsItsSkillOnTheRobotsTurn()
    {
        // Every biography the table holds is open, and only those.
        SignIn(s => s.AllLieZhuan = true);
        Game.Click("Main_Panel/LieZhuan", 0.5f);
        Game.Click(Books + "Book3", 0.5f);
        Tip("該列傳尚未解鎖");
        Game.Click(Books + "Book2", 0.5f);
        Transform cards = Game.Find("LieZhuan_Panel/NewPageView/Viewport/Content").transform;
        Assert.Equal(new[] { "汴水之戰", "宛城之戰", "下邳之戰", "白馬之戰", "官渡之戰", "白狼山", "赤壁之戰", "濡須之戰", "潼關之戰" },
            cards.Cast<Transform>().Select(card => card.Find("NameBg/Name").GetComponent<UnityEngine.UI.Text>().text));
        Random.InitState(1);
        Game.Click("LieZhuan_Panel/NewPageView/TiaoZhan", 0.5f);
        Assert.Equal("汴水之戰", Game.Text("War_Panel/StoryName"));
        Chess general = WD.ChessList.Find(c => !c.isSoldier && c.myLord == WD.PlayerList[1]);
        Assert.Equal(23, general.myJiNeng.Id);
        // 徐榮 comes at the player's pieces and casts his volley once one stands diagonal to him.
        for (int turn = 0; turn < 6 && general.JiNengCDindex <= 0; turn++)
            Pass();
        Assert.True(general.JiNengCDindex > 0);
        Game.NoErrors();
    }

    [Fact]
    public void EachLiveSkillIsUsedByThePlayerOnABoardMadeForIt()
    {
        // skill, hero tiles (the caster first, at 200 of its hitpoints), robot pieces, taps (0: the
        // confirm button), then the board and the Power of both sides.
        object[][] cases =
        {
            new object[] { 1, "25", "18:S", new[] { 18 }, "25=P200 | 3/0" },
            new object[] { 2, "25", "18:C", new[] { 18 }, "4=E30 25=P200 | 3/0" },
            new object[] { 3, "25", "18:C", new[] { 11 }, "11=P200 18=E80 | 3/0" },
            new object[] { 4, "25", "11:C", new[] { 11 }, "11=E60 18=P200 | 3/0" },
            new object[] { 5, "25", "11:C", new[] { 11 }, "11=E60 25=P200 | 3/0" },
            new object[] { 6, "25|32", "18:C", new[] { 18, 1, 32, 7 }, "1=E180 7=P280 25=P200 | 3/0" },
            new object[] { 7, "25", "18:C", new[] { 25 }, "18=E180 25=P300 | 3/0" },
            new object[] { 8, "25", "18:S|11:C", new int[0], "11=E120 18=E40 25=P200 | 3/0" },
            new object[] { 9, "25|32", "18:C", new[] { 18, 32 }, "25=P200 32=P160 | 3/0" },
            // A tap on a piece while the duel plays does not launch it again.
            new object[] { 9, "25|32", "18:C", new[] { 18, 32, 32 }, "25=P200 32=P160 | 3/0" },
            new object[] { 10, "25", "17:C", new[] { 24, 0 }, "17=E80 24=P200 | 3/0" },
            new object[] { 11, "25", "18:C", new int[0], "18=E180 25=P200 | 3/-1" },
            new object[] { 12, "25", "18:C|11:S", new[] { 18 }, "11=E50 18=E60 25=P200 | 3/0" },
            new object[] { 13, "25", "18:S", new[] { 18 }, "25=P200 | 3/0" },
            new object[] { 14, "25", "18:C|11:S", new[] { 18 }, "18=E60 25=P200 | 3/0" },
            new object[] { 15, "25", "18:C", new[] { 18 }, "18=E180* 25=P200 | 3/0" },
            new object[] { 16, "25|32", "18:C", new int[0], "18=E180 25=P280 32=P280 | 3/0" },
            new object[] { 17, "25", "18:C", new[] { 1, 7 }, "1=* 7=* 18=E180 25=P200 | 3/0" },
            new object[] { 18, "25", "18:C|11:S", new[] { 18 }, "18=E60 25=P200 | 0/0" },
            new object[] { 19, "25", "18:C", new[] { 4 }, "4=P200 18=E60 | 3/0" },
            new object[] { 20, "25", "18:C|24:S", new int[0], "11=E80 25=P200 | 3/0" },
            new object[] { 21, "25", "4:C", new[] { 11 }, "4=E80 11=P200 | 3/0" },
            new object[] { 22, "25", "18:C", new int[0], "18=E180* 25=P200 | 3/0" },
            new object[] { 23, "25", "18:C|11:S", new[] { 18, 11, 18 }, "11=E20 18=E40 25=P200 | 3/0" },
            new object[] { 24, "25", "11:C", new[] { 11 }, "11=P200 25=E60 | 3/0" },
            new object[] { 25, "25", "18:C|11:S", new int[0], "11=E40 18=E120 25=P260 | 3/0" },
        };
        foreach (object[] c in cases)
        {
            int skill = (int)c[0];
            Game.Start();
            Stage((string)c[1], (string)c[2], 1, 2);
            Chess caster = At(25);
            JiNengConfig config = GameConfigDataBase.GetConfigData<JiNengConfig>(skill.ToString());
            caster.myJiNeng = config;
            caster.baseHp = 200;
            WD.Now_Player.Anger = 100;
            OpenSkill();
            foreach (int tile in (int[])c[3])
                Game.Click(tile == 0 ? "War_Panel/JiNengBG/JiNengBG_AllSelect/JiNengSure_Btn" : Tiles + tile, 0.1f);
            Game.Run(7);
            Assert.Equal("skill " + skill + ": " + c[4], "skill " + skill + ": " + Board() + " | " + WD.PlayerList[0].Power + "/" + WD.PlayerList[1].Power);
            // The skill's anger (13 gives 20 back for its kill) and cool-down are charged; it is over.
            Assert.Equal(100 - config.Power + (skill == 13 ? 20 : 0), WD.PlayerList[0].Anger);
            Assert.Equal(int.Parse(config.CD), caster.JiNengCDindex);
            Assert.Null(WD.WP.NowJineng);
            Assert.False(Game.Active("War_Panel/JiNengBG"));
            Game.NoErrors();
        }
    }

    [Fact]
    public void TheRobotPassesWhileItsPieceIsLockedThenPlaysAndTakesThePlayersLastPiece()
    {
        // Skill 15 locks the robot's only piece for two rounds: with no piece to play, the robot
        // passes at once; in the third round it plays (its skill 8 and a jump at 劉備).
        Game.Start();
        Stage("25", "18:C", 1);
        At(25).myJiNeng = GameConfigDataBase.GetConfigData<JiNengConfig>("15");
        WD.Now_Player.Anger = 100;
        OpenSkill();
        Tap(18);
        Game.Run(5);
        Pass(2);
        Assert.Equal(0, WD.PlayerIndex);
        Assert.Equal("第2回合", Game.Text(Pk + "RoundText"));
        Assert.Equal("18=E180* 25=P300", Board());
        Pass(2);
        Assert.Equal("第3回合", Game.Text(Pk + "RoundText"));
        Assert.Equal("18=E180 25=P300", Board());
        Pass();
        Assert.Equal(0, WD.PlayerIndex);
        Assert.Equal(2, WD.ChessList.Find(a => a.myLord == WD.PlayerList[1]).JiNengCDindex);
        Assert.True(WD.ChessList.Find(a => a.myLord == WD.PlayerList[0]).baseHp < 300);
        Game.NoErrors();

        // Entered from the biography screen: the robot's skill takes 劉備's last hitpoints; the loss
        // goes to the server (half the stamina back, no score) and the biography screen returns
        // with the stamina given back.
        SignIn();
        int physical = Game.Server.State.Physical;
        Game.Click("Main_Panel/LieZhuan", 0.5f);
        Game.Click(Books + "Book1", 0.5f);
        Game.Click("LieZhuan_Panel/NewPageView/TiaoZhan", 0.5f);
        Assert.Equal(physical - 6, Game.Server.State.Physical);
        At(39).baseHp = 30;
        Pass();
        Assert.False(Game.Active("War_Panel"));
        Assert.True(Game.Active("LieZhuan_Panel/NewPageView"));
        Tip("列傳失敗");
        Assert.True(Game.Server.State.Logs[WD.liezhuanLogId].Finished);
        Assert.Equal(physical - 3, Game.Server.State.Physical);
        Assert.Equal(physical - 3, Global_Data.Instance.physical);
        Assert.Empty(Game.Server.State.LieZhuanScores);
        Game.NoErrors();
    }

    [Fact]
    public void TheRobotHoldsASkillThatFindsNoTarget()
    {
        // 烈焰連營 (14) picks a general among the opponents; against soldiers alone the robot plays on.
        Game.Start();
        Stage("25", "4:C", 1);
        At(25).isSoldier = true;
        Chess robot = At(4);
        robot.myJiNeng = GameConfigDataBase.GetConfigData<JiNengConfig>("14");
        Pass();
        Assert.Equal(0, WD.PlayerIndex);
        Assert.Equal(0, robot.JiNengCDindex);
        Assert.Null(WD.WP.NowJineng);
        Game.NoErrors();

        // 龍膽突襲 (3) lands beside an opponent; with 劉備 boxed into the corner the robot moves
        // first (and may then land on the tile it freed).
        Game.Start();
        Stage("1", "2:C|8:S", 1);
        At(2).myJiNeng = GameConfigDataBase.GetConfigData<JiNengConfig>("3");
        Pass();
        Assert.Equal(0, WD.PlayerIndex);
        Assert.NotEqual("1=P300 2=E180 8=E100", Board());
        Assert.Null(WD.WP.NowJineng);
        Game.NoErrors();
    }

    static void Recruit(int soldier, int tile)
    {
        Game.Click(Pk + "PKzhao", 0.5f);
        Game.Click(Zhao + "ZhaoSoldierView/Viewport/Content/" + soldier);
        Game.Click(Zhao + "ZhaoBG_Btn");
        Tap(tile);
    }

    [Fact]
    public void SoldiersFromTheServersListAreRecruitedForPowerAndAtMostThreeStand()
    {
        Game.Start();
        Stage("25", "1:S", 1);
        Game.Click(Pk + "PKzhao", 0.5f);
        Assert.Equal("步兵", Game.Text(Zhao + "ZhaoSoldierView/Viewport/Content/1/Name"));
        Assert.Equal("攻擊 150  生命 600", Game.Text(Zhao + "ZhaoSoldierView/Viewport/Content/3/Info"));
        Assert.False(Game.Active(Zhao + "ZhaoBG_Btn"));
        Game.Click(Zhao + "ZhaoSoldierView/Viewport/Content/1");
        Assert.Equal("步兵", Game.Text(Zhao + "ZhaoCard/Name"));
        Game.Click(Zhao + "ZhaoBG_Btn");
        Assert.False(Game.Active("War_Panel/ZhaoBG"));
        Tap(25);
        Tip("請選擇空白位置招募棋子");
        Tap(32);
        Assert.Equal("1=E100 25=P300 32=P500", Board());
        Assert.True(At(32).isSoldier);
        Assert.Equal("行動力 2", Game.Text(Pk + "PowerText"));

        // 劉備 jumps his soldier: its skill (1002, +20% damage reduction this turn, cool-down 2)
        // and the anger of a jump over an own piece.
        Tap(25, 39);
        Assert.Equal(0.2f, At(39).Linshi_mianshang);
        Assert.Equal(2, At(32).JiNengCDindex);
        Assert.Equal("10/100", Game.Text(Pk + "PKshu/PKshuNum"));

        // The soldier card dropped on a tile recruits as well.
        Game.Click(Pk + "PKzhao", 0.5f);
        Game.Click(Zhao + "ZhaoSoldierView/Viewport/Content/3");
        GameObject card = Game.Find(Zhao + "ZhaoCard");
        card.transform.position = WD.Map_ButtonList[23].transform.position;
        Engine.Click(card);
        Game.Run(1);
        Assert.Equal("1=E100 24=P600 32=P500 39=P300", Board());
        // No Power, no soldier.
        Recruit(2, 26);
        Tip("行動力不足");
        Assert.Equal("1=E100 24=P600 32=P500 39=P300", Board());

        // The next turn the bonus is gone and the cool-down a turn shorter; a third soldier comes, not a fourth.
        Pass();
        Assert.Equal(0f, At(39).Linshi_mianshang);
        Assert.Equal(1, At(32).JiNengCDindex);
        Recruit(2, 26);
        Assert.Equal("P400", Board().Split(' ').First(c => c.StartsWith("26=")).Substring(3));
        Recruit(2, 27);
        Tip("場上己方士兵不能超過3只");
        Assert.False(WD.Map_ButtonList[26].HaveChess());
        Game.NoErrors();
    }

    [Fact]
    public void ARaidLetsAPieceJumpItsTargetAgainWithoutAngerUntilItFalls()
    {
        Game.Start();
        Stage("25", "18:C|1:S", 1);
        Tap(25, 11);
        Tap(25);
        Tip("無法重複跳躍該棋子");
        Assert.Equal("1=E100 11=P300 18=E80", Board());

        Game.Click(Pk + "QiXiOpen");
        Tap(11);
        Tip("請選擇敵方棋子作為奇襲目標");
        Assert.False(Game.Active("War_Panel/QiXiBG"));
        Tap(18);
        Assert.Equal("奇襲目標：鮮卑頭領", Game.Text("War_Panel/QiXiBG/QiXiTips"));
        Tap(11, 25);
        Assert.Equal("1=E100 25=P300", Board());
        Assert.Equal("20/100", Game.Text(Pk + "PKshu/PKshuNum"));
        Assert.False(Game.Active("War_Panel/QiXiBG"));
        Assert.Null(WD.QiXiMapButton);

        // A raid can be called off.
        Game.Click(Pk + "QiXiOpen");
        Tap(1);
        Assert.Equal(WD.Map_ButtonList[0], WD.QiXiMapButton);
        Game.Click("War_Panel/QiXiBG/QiXiClose");
        Assert.False(Game.Active("War_Panel/QiXiBG"));
        Assert.Null(WD.QiXiMapButton);
        Game.NoErrors();
    }

    [Fact]
    public void ASkillWaitsForItsAngerAndCoolDownAndCanBeCalledOff()
    {
        // 劉備's skill 7 costs 20 anger and cools down for 2 turns.
        Game.Start();
        Stage("25", "1:S", 1);
        OpenSkill();
        Tip("怒氣不足");
        Assert.Null(WD.WP.NowJineng);
        Assert.False(Game.Active("War_Panel/JiNengBG"));

        WD.Now_Player.Anger = 30;
        OpenSkill();
        Assert.Equal("請點擊一枚己方棋子", Game.Text("War_Panel/JiNengBG/JiNengBG_AllSelect/JiNengBG_Text"));
        Game.Click("War_Panel/JiNengBG/JiNengBG_AllSelect/JiNengClose_Btn");
        Assert.Null(WD.WP.NowJineng);
        Assert.False(Game.Active("War_Panel/JiNengBG"));
        Assert.Equal(30, WD.Now_Player.Anger);
        OpenSkill();
        Tap(25);
        Game.Run(4);
        Assert.Equal(10, WD.Now_Player.Anger);
        Assert.Equal(2, At(25).JiNengCDindex);

        WD.Now_Player.Anger = 100;
        OpenSkill();
        Tip("技能冷卻中，還需2回合");
        Assert.Null(WD.WP.NowJineng);
        // The controls do nothing on the robot's turn.
        Game.Click(Pk + "PKPass");
        Game.Click(Pk + "PKPass");
        Game.Click(Pk + "PKshu");
        Assert.Equal(1, WD.PlayerIndex);
        Assert.False(Game.Active("War_Panel/ShuBG"));
        Game.Run(12);
        OpenSkill();
        Tip("技能冷卻中，還需1回合");
        Pass();
        OpenSkill();
        Assert.NotNull(WD.WP.NowJineng);
        Game.NoErrors();
    }
}
