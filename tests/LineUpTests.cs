/*
 * Covers the biography (LieZhuan) and line-up (BuZhen) screens, which open at player level 3,
 * against the in-process server. SignIn lets a test adjust the server's PlayerState before the
 * login reply is built, then plays to level 3 unless play is false. Centre drags the stage
 * carousel like a player, so the chosen card ends near x = 0, where the challenge button acts on
 * it. The asserts check both sides: the client's War_Data and Global_Data, and the server's
 * physical, scores and generals' positions.
 */
using Coffee.UIEffects;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LineUpTests
{
    /// <summary>
    /// Path prefixes for the book list, the stage cards and the line-up slots; their children are
    /// named by book or by index.
    /// </summary>
    const string Books = "LieZhuan_Panel/BookPageView/Viewport/Content/";
    const string Cards = "LieZhuan_Panel/NewPageView/Viewport/Content/";
    const string Slots = "BuZhen_Panel/ShangZhenList/";

    /// <summary>Signs in (after before has set up the server's player) and plays to level 3, where the biography and the line-up open.</summary>
    static void SignIn(System.Action<PlayerState> before = null, bool play = true)
    {
        Game.Start(loading: true);
        // before runs after the server starts and before loading, so its changes are in place when
        // login fetches the player.
        before?.Invoke(Game.Server.State);
        Game.Run(2);
        Game.Click("LoginUI/Login", 0.5f);
        if (play)
            Game.PlayToLevelThree();
    }

    /// <summary>Drags the carousel so that the card stands in the middle, where it is largest.</summary>
    /// <summary>Drags the stage carousel as a player does, so that the card comes to the centre and the screen snaps to it.</summary>
    static void Centre(int card)
    {
        // Waiting first lets any automatic centring finish before the card's position is read.
        Game.Run(2.5f);
        // The carousel's centre is at world x = 0, as the range check in the first test shows.
        float x = Game.Find(Cards + card).transform.position.x;
        Engine.Press(Game.Find("LieZhuan_Panel/NewPageView"));
        // Nine equal steps of -x/9, one frame apart, move the card to the centre. For example, x =
        // 90 gives steps of -10 that add up to -90.
        for (int i = 0; i < 9; i++)
        {
            Game.Run(Engine.FrameTime);
            Engine.Drag(new Vector3(-x / 9, 0, 0));
        }
        // After release, 2.5 s lets the carousel snap to the nearest card.
        Engine.Release();
        Game.Run(2.5f);
    }

    /// <summary>
    /// Locked stages show a grayscale effect on their icon; open ones show none.
    /// </summary>
    static EffectMode Effect(int card) => Game.Find(Cards + card + "/Icon").GetComponent<UIEffect>().effectMode;

    /// <summary>
    /// Compares the whole text of the visible tip.
    /// </summary>
    static void Tip(string message) => Assert.Equal(message, Game.Text("Tips/Text"));

    [Fact]
    public void TheBiographyScreenEntersTheCentredStageOfTheChosenBookAndDifficulty()
    {
        // Level 3 opens the first book; stage 1 of difficulty 2 is won with two stars.
        SignIn(s => s.LieZhuanScores[PlayerState.LevelId(1, 1, 2)] = 2);
        // The seeded score gives stage 1 of book 1, difficulty 2, two stars, which opens stage 2
        // of that difficulty.
        Game.Click("Main_Panel/LieZhuan", 0.5f);
        Assert.Equal("呂布傳", Game.Text(Books + "Book1/Name"));
        Assert.False(Game.Active(Books + "Book1/Lock"));
        Assert.True(Game.Active(Books + "Book2/Lock"));
        Game.Click(Books + "Book1", 0.5f);
        Assert.True(Game.Active("LieZhuan_Panel/NewPageView"));
        // Back returns to the books first.
        Game.Click("LieZhuan_Panel/Back", 0.5f);
        Assert.True(Game.Active("LieZhuan_Panel/BookPageView"));
        Assert.False(Game.Active("LieZhuan_Panel/NewPageView"));
        Game.Click(Books + "Book1", 0.5f);
        // D2 switches to difficulty 2; card 0 is then config 1001 and carries the seeded two
        // stars.
        Game.Click("LieZhuan_Panel/NewPageView/D2", 0.5f);
        Assert.Equal(1001, Game.Find(Cards + "0").GetComponent<LieZhuan_Button>().nowLieZhuanConfig.Id);
        Assert.Equal("九原從軍", Game.Text(Cards + "0/NameBg/Name"));
        Assert.True(Game.Active(Cards + "0/Stars/Star2"));
        Assert.False(Game.Active(Cards + "0/Stars/Star3"));
        // Card 1 is open because stage 1 was won; card 2 is still locked and grey.
        Assert.Equal(EffectMode.None, Effect(1));
        Assert.Equal(EffectMode.Grayscale, Effect(2));
        // The screen centres the next stage by itself.
        Game.Run(2.5f);
        // After the wait, the next stage to play (card 1) stands within one unit of the centre.
        Assert.InRange(Game.Find(Cards + "1").transform.position.x, -1f, 1f);

        Centre(1);
        // Physical is recorded on both sides so the cost of the challenge can be measured.
        int server = Game.Server.State.Physical, local = Global_Data.Instance.physical;
        Game.NoErrors();
        // The challenge costs 6 on the server and the client alike. War_Data records stage 1002
        // and difficulty 2, and the server's log under liezhuanLogId has the same level id.
        Game.Click("LieZhuan_Panel/NewPageView/TiaoZhan", 0.5f);
        War_Data war = Singleton<War_Data>.Instance;
        Assert.Equal(server - 6, Game.Server.State.Physical);
        Assert.Equal(local - 6, Global_Data.Instance.physical);
        Assert.Equal(1002, war.liezhuanId);
        Assert.Equal(2, war.liezhuanLevel);
        Assert.Equal(1002, Game.Server.State.Logs[war.liezhuanLogId].LevelId);
        Assert.True(Game.Active("War_Panel"));
    }

    [Fact]
    public void AGeneralGoesOnTheLineUpAndOffAgainThroughItsDetailScreen()
    {
        SignIn();
        Game.Click("Main_Panel/BuZhen", 0.5f);
        War_Data war = Singleton<War_Data>.Instance;
        // Level 3: three open slots (general 1 in the first), three locked; four generals owned (呂布
        // from the story's drops), two not.
        Assert.Equal("劉備", Game.Text(Slots + "0/IconAll/Icon/NameBg/Name"));
        // Slot 1 is open and empty; slot 3 shows the Logic child of a locked slot.
        Assert.True(Game.Active(Slots + "1/NoShangzhen"));
        Assert.True(Game.Active(Slots + "3/Logic"));
        // One entry per slot: a general's id, 0 for an open empty slot, -1 for a locked one.
        Assert.Equal(new[] { 1, 0, 0, -1, -1, -1 }, war.ShangZhenIndex);
        Transform owned = Game.Find("BuZhen_Panel/WuJiangList/Viewport/Content/yihuode").transform;
        Assert.Equal(4, owned.childCount);
        Assert.Equal(2, Game.Find("BuZhen_Panel/WuJiangList/Viewport/Content/weihuode").transform.childCount);

        // Owned cards are reached by index, so they are clicked through Engine directly and a
        // frame is run after.
        Engine.Click(owned.GetChild(1).gameObject);
        Game.Run(0.2f);
        Assert.Equal("司馬懿", Game.Text("WuJiangData_Panel/Name"));
        Assert.Equal("Lv.1", Game.Text("WuJiangData_Panel/Level"));
        Assert.Equal("UI_NEW/BuZhen/Camp_1", Game.Find("WuJiangData_Panel/Camp").GetComponent<Image>().sprite.name);
        Assert.Equal("上陣", Game.Text("WuJiangData_Panel/ShangXia/Text"));
        // Putting general 2 on sets its server Position to 2, the 1-based slot, and fills index 1
        // of ShangZhenIndex.
        Game.Click("WuJiangData_Panel/ShangXia", 0.5f);
        Assert.False(Game.Active("WuJiangData_Panel"));
        Assert.Equal(2, Game.Server.State.Generals[2].Position);
        Assert.Equal(new[] { 1, 2, 0, -1, -1, -1 }, war.ShangZhenIndex);
        Assert.Equal("司馬懿", Game.Text(Slots + "1/IconAll/Icon/NameBg/Name"));
        Assert.Equal("0/5", Game.Text(Slots + "1/Suipain"));
        Assert.True(owned.GetChild(1).Find("IconAll/Shangzhen").gameObject.activeSelf);

        // Tapping the filled slot opens the same detail screen with the take-off label; confirming
        // sets Position to 0 and empties the slot again.
        Game.Click(Slots + "1");
        Assert.Equal("下陣", Game.Text("WuJiangData_Panel/ShangXia/Text"));
        Game.Click("WuJiangData_Panel/ShangXia", 0.5f);
        Assert.Equal(0, Game.Server.State.Generals[2].Position);
        Assert.Equal(new[] { 1, 0, 0, -1, -1, -1 }, war.ShangZhenIndex);
        Assert.DoesNotContain(war.ShangZhenList, h => h.Id == 2);
        Assert.True(Game.Active(Slots + "1/NoShangzhen"));
        Assert.False(owned.GetChild(1).Find("IconAll/Shangzhen").gameObject.activeSelf);
        // A general the player does not own has nothing to put on.
        Engine.Click(Game.Find("BuZhen_Panel/WuJiangList/Viewport/Content/weihuode").transform.GetChild(0).gameObject);
        Game.Run(0.2f);
        Assert.False(Game.Active("WuJiangData_Panel/ShangXia"));
        Assert.False(Game.Active("WuJiangData_Panel/QiangHua"));
        Game.Click("WuJiangData_Panel/Back");
        Assert.False(Game.Active("WuJiangData_Panel"));
        Assert.True(Game.Active("BuZhen_Panel"));
        Game.NoErrors();
    }

    [Fact]
    public void ShardsBoughtInTheMarketUpgradeAGeneralFromItsDetailScreenAndUnlockItsHead()
    {
        // 呂布 (quality 2, head at level 2) in slot 2 with 5 shards (the story's drops); level 1 to 2 takes 10.
        SignIn(s => s.AddGeneral(4, 1).Position = 2);
        // In these asserts the counter reads one less than the server's Count: Count 6 shows 5/10,
        // and later Count 1 shows 0/20.
        Game.Click("Main_Panel/BuZhen", 0.5f);
        Assert.Equal("5/10", Game.Text(Slots + "1/Suipain"));
        Game.Click(Slots + "1");
        // With too few shards the upgrade is refused with a tip, and level and Count stay
        // unchanged on the server.
        Game.Click("WuJiangData_Panel/QiangHua", 0.5f);
        Tip("not enough shards");
        Assert.Equal("Lv.1", Game.Text("WuJiangData_Panel/Level"));
        Assert.Equal(new[] { 1, 6 }, new[] { Game.Server.State.Generals[4].Level, Game.Server.State.Generals[4].Count });
        Game.Click("WuJiangData_Panel/Back");
        Game.Click("BuZhen_Panel/Back", 0.5f);

        // This buys the General4 offer with money and closes the reward popup. The counter then
        // reads 10/10, enough for level 2.
        Game.Click("Main_Panel/JiShi", 0.5f);
        Game.Click("JiShi_Panel/MoneyButton");
        Game.Click("JiShi_Panel/MoneyKuang/General4", 0.5f);
        Game.Click("BoxHave_PopUp/BG", 0.5f);
        Game.Click("JiShi_Panel/Back", 0.5f);
        Game.Click("Main_Panel/BuZhen", 0.5f);
        Assert.Equal("10/10", Game.Text(Slots + "1/Suipain"));
        Game.Click(Slots + "1");
        // The upgrade spends 10 shards: level 2 on both screens, a counter of 0/20, and server
        // Level 2 with Count 1.
        Game.Click("WuJiangData_Panel/QiangHua", 0.5f);
        Assert.Equal("Lv.2", Game.Text("WuJiangData_Panel/Level"));
        Assert.Equal("Lv.2", Game.Text(Slots + "1/IconAll/Icon/LevelBg/Level"));
        Assert.Equal("0/20", Game.Text(Slots + "1/Suipain"));
        Assert.Equal(new[] { 2, 1 }, new[] { Game.Server.State.Generals[4].Level, Game.Server.State.Generals[4].Count });
        Game.Click("WuJiangData_Panel/Back");
        Game.Click("BuZhen_Panel/Back", 0.5f);

        // The profile shows the new level, and head 4 can now be chosen because its general has
        // reached level 2.
        Game.Click("Main_Panel/Mine", 0.5f);
        Assert.Equal("Lv.2", Game.Text("Mine_Panel/WuJiangDataKuang/AllWuJiang/1/IconAll/Icon/LevelBg/Text"));
        Game.Click("Mine_Panel/PlayerDataKuang/HeadButton", 0.5f);
        Game.Click("MineChange_Panel/HeadKuang/HeadView/Content/4");
        Game.Click("MineChange_Panel/HeadKuang/HeadSureButton", 0.5f);
        Assert.Equal("4", Game.Server.State.Icon);
        Game.NoErrors();
    }

    [Fact]
    public void WithEveryOpenSlotTakenANewGeneralReplacesTheOneInTheSlotTapped()
    {
        // 劉備 and 司馬懿 on; 呂布 takes the slot that level 3 opened.
        SignIn(s => s.Generals[2].Position = 2);
        // Slots 1 and 2 are taken (general 2 was seeded at position 2), owned card 3 fills slot 3,
        // and owned card 2 then finds no free slot, which opens the replacement panel.
        Game.Click("Main_Panel/BuZhen", 0.5f);
        Transform owned = Game.Find("BuZhen_Panel/WuJiangList/Viewport/Content/yihuode").transform;
        Engine.Click(owned.GetChild(3).gameObject);
        Game.Run(0.2f);
        Game.Click("WuJiangData_Panel/ShangXia", 0.5f);
        Engine.Click(owned.GetChild(2).gameObject);
        Game.Run(0.2f);
        Game.Click("WuJiangData_Panel/ShangXia", 0.5f);
        Assert.True(Game.Active("BuZhen_Panel/TiHuan"));
        Assert.Equal("孫權", Game.Text("BuZhen_Panel/TiHuan/Card/IconAll/Icon/NameBg/Name"));
        // Tapping slot 0 swaps general 1 out for the new one, giving {3,2,4,...}; on the server,
        // general 3 moves to position 1 and general 1 to 0.
        Game.Click(Slots + "0", 0.5f);
        Assert.False(Game.Active("BuZhen_Panel/TiHuan"));
        Assert.False(Game.Active("WuJiangData_Panel"));
        Assert.Equal(new[] { 3, 2, 4, -1, -1, -1 }, Singleton<War_Data>.Instance.ShangZhenIndex);
        Assert.Equal("孫權", Game.Text(Slots + "0/IconAll/Icon/NameBg/Name"));
        Assert.Equal(1, Game.Server.State.Generals[3].Position);
        Assert.Equal(0, Game.Server.State.Generals[1].Position);
        Game.NoErrors();
    }

    [Fact]
    public void LockedBooksStagesAndSlotsAndAnEmptyLineUpAreRefused()
    {
        // General 1 is taken off the line-up and play is false, so the player stays at level 1
        // with an empty line-up.
        SignIn(s => s.Generals[1].Position = 0, play: false);
        // Level 1: the hub keeps the biography and the line-up shut.
        Game.Click("Main_Panel/LieZhuan", 0.5f);
        // Below level 3, both hub buttons only show the level-gate tip.
        Tip("該功能3級解鎖");
        Game.Click("Main_Panel/BuZhen", 0.5f);
        Tip("該功能3級解鎖");
        Assert.True(Game.Active("Main_Panel"));

        // Level 3 opens the first book only.
        Game.PlayToLevelThree();
        // Recorded before the refusals below, which must not cost physical.
        int physical = Game.Server.State.Physical;
        Game.Click("Main_Panel/LieZhuan", 0.5f);
        // Book 2 is still locked, so its stages never open.
        Game.Click(Books + "Book2", 0.5f);
        Tip("該列傳尚未解鎖");
        Assert.False(Game.Active("LieZhuan_Panel/NewPageView"));
        Game.Click(Books + "Book1", 0.5f);
        // Stage 2 of difficulty 1 has no earlier win, so it is refused. Stage 1 is open, but the
        // empty line-up refuses it too.
        Centre(1);
        Game.Click("LieZhuan_Panel/NewPageView/TiaoZhan", 0.5f);
        Tip("該列傳未解鎖");
        Centre(0);
        Game.Click("LieZhuan_Panel/NewPageView/TiaoZhan", 0.5f);
        Tip("當前上陣武將數為0");
        // No refusal spends physical or starts a log.
        Assert.Equal(physical, Game.Server.State.Physical);
        Assert.Null(Singleton<War_Data>.Instance.liezhuanLogId);

        // The line-up from the biography screen: a locked slot and an empty one.
        Game.Click("LieZhuan_Panel/BuZhen", 0.5f);
        // A locked slot and an empty slot each give their own tip, and neither opens a detail
        // screen.
        Game.Click(Slots + "3");
        Tip("該上陣位置未解鎖");
        Game.Click(Slots + "0");
        Tip("請在上陣欄選擇上陣的武將");
        Assert.False(Game.Active("WuJiangData_Panel"));
        Game.NoErrors();
    }
}
