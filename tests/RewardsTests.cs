/*
 * Drives the rewards screens through UI clicks by object path, then checks shown texts, active
 * objects, client data in Global_Data and the stub server's Game.Server.State. Server state that
 * login must see is seeded between Game.Start and Game.Run(2); state read later, such as chest
 * scores, may be set after login. SignIn, Thursday and CloseRewards are shared steps, and Dispose
 * undoes the client clock shift after each test. Every test ends with Game.NoErrors. Money checks
 * start from 5000, the amount the asserts imply a new player holds.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Daily tasks and sign-in, market, score rewards, and the reward and level-up pop-ups, opened from the hub.
/// </summary>
public class RewardsTests : IDisposable
{
    /// <summary>
    /// Prefix of the daily task rows, which are addressed as TaskN under it.
    /// </summary>
    const string Tasks = "Target_Panel/Mission/MissionView/Viewport/Content/";
    /// <summary>
    /// Prefix of the sign-in day slots, addressed as DayN with N counted from 1.
    /// </summary>
    const string Days = "Target_Panel/QianDao/QianDaoKuang/";

    /// <summary>
    /// Tests that must seed server state before login repeat these three steps inline, putting the
    /// seeding between Start and Run.
    /// </summary>
    static void SignIn()
    {
        Game.Start(loading: true);
        Game.Run(2);
        Game.Click("LoginUI/Login", 0.5f);
    }

    /// <summary>Client and server both take today as a Thursday (sign-in day 4).</summary>
    static void Thursday()
    {
        // Maps DayOfWeek, with Sunday = 0, to a Monday-based day: Sunday gives (0 + 6) % 7 + 1 =
        // 7, and Wednesday gives (3 + 6) % 7 + 1 = 3.
        int today = ((int)DateTime.Now.DayOfWeek + 6) % 7 + 1;
        // Offset that lands on day 4: from Sunday (7) it is -3 days, and from Monday (1) it is +3.
        TimeSpan shift = TimeSpan.FromDays(4 - today);
        Jump.Tool.CommonUtil.ClockShift = shift;
        // Both clocks take the same shift so client and server agree on which day is today.
        Game.Server.State.ClockShift = shift;
        // Refresh runs after the shift is set, so anything it recomputes uses the shifted date.
        Game.Server.State.Refresh();
    }

    public void Dispose()
    {
        // xUnit disposes the class instance after each test, so later tests see the real date on
        // the client.
        Jump.Tool.CommonUtil.ClockShift = TimeSpan.Zero;
    }

    static void CloseRewards()
    {
        // A tap on the pop-up background closes it, and the assert confirms that one tap was
        // enough.
        Game.Click("BoxHave_PopUp/BG", 0.5f);
        Assert.False(Game.Active("BoxHave_PopUp"));
    }

    [Fact]
    public void ClaimingAFinishedTaskCreditsItsRewardAndMarksItClaimed()
    {
        Game.Start(loading: true);
        // Task 0 counted as done before login, so its row loads as finished and claimable.
        Game.Server.State.TaskCount[0] = 1;
        Game.Run(2);
        Game.Click("LoginUI/Login", 0.5f);
        Game.Click("Main_Panel/Target", 0.5f);
        Assert.Equal("進度(1/1)", Game.Text(Tasks + "Task1/Progress"));
        Assert.Equal("【司馬懿】上陣1次", Game.Text(Tasks + "Task2/Des"));
        // The unfinished second task shows no claim button.
        Assert.False(Game.Active(Tasks + "Task2/Claim"));
        Game.Click(Tasks + "Task1/Claim", 0.5f);
        Assert.Equal("銀兩", Game.Text("BoxHave_PopUp/AllKuang/Kuang1/Name"));
        Assert.Equal("x500", Game.Text("BoxHave_PopUp/AllKuang/Kuang1/NumBG/Num"));
        Assert.True(Game.Active(Tasks + "Task1/Claimed"));
        Assert.False(Game.Active(Tasks + "Task1/Claim"));
        // Besides the silver, the claim leaves one item in SilkBagMoney[0].
        Assert.Equal(1, Global_Data.Instance.SilkBagMoney[0]);
        Assert.True(Game.Server.State.TaskClaimed[0]);
        CloseRewards();
        Game.Click("Target_Panel/Back", 0.5f);
        // The hub shows 5000 + 500 = 5500 after the claim.
        Assert.Equal("x 5500", Game.Text("Main_Panel/Money"));
        Game.NoErrors();
    }

    [Fact]
    public void SigningInTodayCreditsTheDayAndMarksIt()
    {
        SignIn();
        Thursday();
        Game.Click("Main_Panel/Target", 0.5f);
        Game.Click("Target_Panel/QianDaoButton", 0.5f);
        Assert.True(Game.Active(Days + "Day4/Today"));
        // With today as day 4, the earlier day 3 offers a make-up, while the later day 5 is
        // locked.
        Assert.True(Game.Active(Days + "Day3/BuQian"));
        Assert.True(Game.Active(Days + "Day5/Locked"));
        Game.Click(Days + "Day4", 0.5f);
        Assert.Equal("x2000", Game.Text("BoxHave_PopUp/AllKuang/Kuang1/NumBG/Num"));
        Assert.True(Game.Active(Days + "Day4/Claimed"));
        Assert.False(Game.Active(Days + "Day4/Today"));
        // SigninDays is zero-based, so day 4 is recorded at index 3.
        Assert.NotEqual("", Game.Server.State.SigninDays[3]);
        CloseRewards();
        Game.Click("Target_Panel/Back", 0.5f);
        // 5000 + 2000 = 7000.
        Assert.Equal("x 7000", Game.Text("Main_Panel/Money"));
        Game.NoErrors();
    }

    [Fact]
    public void MakingUpAMissedDayAfterTheAdSignsItIn()
    {
        SignIn();
        Thursday();
        Game.Click("Main_Panel/Target", 0.5f);
        Game.Click("Target_Panel/QianDaoButton", 0.5f);
        // The missed day itself takes no tap; its make-up button does.
        Game.Click(Days + "Day1", 0.5f);
        Assert.False(Game.Active("BoxHave_PopUp"));
        Game.Click(Days + "Day1/BuQian", 0.5f);
        Assert.Equal("x1000", Game.Text("BoxHave_PopUp/AllKuang/Kuang1/NumBG/Num"));
        Assert.True(Game.Active(Days + "Day1/Claimed"));
        Assert.False(Game.Active(Days + "Day1/BuQian"));
        // Making up day 1 leaves day 2 still waiting for its own make-up.
        Assert.True(Game.Active(Days + "Day2/BuQian"));
        Assert.NotEqual("", Game.Server.State.SigninDays[0]);
        // 5000 + 1000 = 6000, read from client data without leaving the panel.
        Assert.Equal(6000, Global_Data.Instance.myMoney);
        Game.NoErrors();
    }

    [Fact]
    public void TakingAFreeItemCountsAgainstItsLimit()
    {
        SignIn();
        Game.Click("Main_Panel/JiShi", 0.5f);
        Assert.Equal("100/100", Game.Text("JiShi_Panel/Power/Text"));
        Assert.Equal("免費次數（3/3）", Game.Text("JiShi_Panel/FreeKuang/Free2/Count/Text"));
        Game.Click("JiShi_Panel/FreeKuang/Free2", 0.5f);
        Assert.Equal("體力", Game.Text("BoxHave_PopUp/AllKuang/Kuang1/Name"));
        Assert.Equal("免費次數（2/3）", Game.Text("JiShi_Panel/FreeKuang/Free2/Count/Text"));
        // Power may go past its cap: 100 + 10 shows as 110/100.
        Assert.Equal("110/100", Game.Text("JiShi_Panel/Power/Text"));
        // FreeWatched is zero-based: Free2 is counted at index 1.
        Assert.Equal(1, Game.Server.State.FreeWatched[1]);
        Game.NoErrors();
    }

    [Fact]
    public void BuyingAGeneralSpendsMoneyAndMarksTheSlotSoldOut()
    {
        SignIn();
        Game.Click("Main_Panel/JiShi", 0.5f);
        Game.Click("JiShi_Panel/MoneyButton");
        Assert.Equal("800", Game.Text("JiShi_Panel/MoneyKuang/General2/Price/Text"));
        Assert.False(Game.Active("JiShi_Panel/MoneyKuang/General2/SoldOut"));
        Game.Click("JiShi_Panel/MoneyKuang/General2", 0.5f);
        Assert.Equal("司馬懿", Game.Text("BoxHave_PopUp/AllKuang/Kuang1/Name"));
        Assert.Equal("x5", Game.Text("BoxHave_PopUp/AllKuang/Kuang1/NumBG/Num"));
        Assert.True(Game.Active("JiShi_Panel/MoneyKuang/General2/SoldOut"));
        // 5000 - 800 = 4200, and the panel text matches the server's Gold.
        Assert.Equal("4200", Game.Text("JiShi_Panel/Money/Text"));
        Assert.Equal(4200, Game.Server.State.Gold);
        Assert.Equal(6, Game.Server.State.Generals[2].Count);
        Game.NoErrors();
    }

    [Fact]
    public void ClaimingAStoryAndABiographyChestOpensThem()
    {
        SignIn();
        // Scores are set after login but before the chest panel opens, and the list reads them
        // when it opens.
        Game.Server.State.StoryScores[1] = 3;
        Game.Server.State.LieZhuanScores[1] = 3;
        Game.Click("Main_Panel/JiangLi", 0.5f);
        Transform content = Game.Find("JiangLi_Panel/JiangLiView/Viewport/Content").transform;
        // The list has four children; the chest rows are reached by child index because the path
        // does not name them.
        Assert.Equal(4, content.childCount);
        Assert.Equal("3/6", content.GetChild(2).GetChild(2).GetChild(0).GetComponent<Text>().text);
        // Engine.Click is used on the row object itself rather than on a path.
        Engine.Click(content.GetChild(1).gameObject);
        Game.Run(0.5f);
        Assert.Equal("UI_NEW/LieZhuanUI/Box_Open", content.GetChild(1).GetChild(3).GetComponent<Image>().sprite.name);
        Assert.Contains("1", Game.Server.State.TakenRewards);
        CloseRewards();
        Game.Click("JiangLi_Panel/Back", 0.5f);
        // The story chest brings money to 5000 + 1000 = 6000.
        Assert.Equal("x 6000", Game.Text("Main_Panel/Money"));

        // The biography list replaces the story one; its first chest is claimed with the biography call.
        Game.Click("Main_Panel/LieZhuanJiangLi", 0.5f);
        // The Content transform captured earlier is reused, so the biography list is built into
        // the same object.
        Assert.Equal(4, content.childCount);
        Assert.Equal("UI_NEW/LieZhuanUI/Box_Close", content.GetChild(1).GetChild(3).GetComponent<Image>().sprite.name);
        Assert.Equal("錦囊二  x2", content.GetChild(2).GetChild(0).GetChild(0).GetComponent<Text>().text);
        Engine.Click(content.GetChild(1).gameObject);
        Game.Run(0.5f);
        Assert.Equal("UI_NEW/LieZhuanUI/Box_Open", content.GetChild(1).GetChild(3).GetComponent<Image>().sprite.name);
        Assert.Contains("11", Game.Server.State.TakenRewards);
        // 6000 + 1000 from the biography chest gives 7000.
        Assert.Equal(7000, Global_Data.Instance.myMoney);
        Game.NoErrors();
    }

    [Fact]
    public void AnEmptyRewardListClosesOnTheFirstTap()
    {
        SignIn();
        UIFrameWork.UIManager.instance.ShowUI("BoxHave_PopUp");
        // An empty JSON array with a null second argument, sent straight to the pop-up as a
        // BOX_HAVE event.
        EventCenter.Broadcast<LitJson.JsonData, LitJson.JsonData>(eEventType.BOX_HAVE, LitJson.JsonMapper.ToObject("[]"), null);
        Game.Run(0.5f);
        CloseRewards();
        Game.NoErrors();
    }

    [Fact]
    public void TheChestScreenBuiltAgainAfterItWasDestroyedListsTheChests()
    {
        SignIn();
        Game.Click("Main_Panel/JiangLi", 0.5f);
        Game.Click("JiangLi_Panel/Back", 0.5f);
        // Unity destroys the object at the end of the frame, so the short run lets the destruction
        // happen before the panel is opened again.
        UnityEngine.Object.Destroy(Game.Find("JiangLi_Panel"));
        Game.Run(0.1f);
        Game.Click("Main_Panel/JiangLi", 0.5f);
        Assert.Equal(4, Game.Find("JiangLi_Panel/JiangLiView/Viewport/Content").transform.childCount);
        Game.NoErrors();
    }

    [Fact]
    public void ALevelUpAfterARewardShowsTheLevelUpCardAndItsFeatures()
    {
        Game.Start(loading: true);
        Game.Server.State.TaskCount[0] = 1;
        // The task reward is expected to carry this experience past level 1 into level 2.
        Game.Server.State.Exp = 90;
        Game.Run(2);
        Game.Click("LoginUI/Login", 0.5f);
        Game.Click("Main_Panel/Target", 0.5f);
        Game.Click(Tasks + "Task1/Claim", 0.5f);
        // The level-up card waits until the reward pop-up is closed.
        Assert.False(Game.Active("LevelUp_PopUp"));
        CloseRewards();
        Assert.True(Game.Active("LevelUp_PopUp"));
        Assert.Equal("1              2", Game.Text("LevelUp_PopUp/Kuang/dengjiNum"));
        // The stamina cap rises from 100 to 105 while current stamina shows 110.
        Assert.Equal("100              105", Game.Text("LevelUp_PopUp/Kuang/tiliNum"));
        Assert.Equal(2, Global_Data.Instance.level);
        Assert.Equal(110, Global_Data.Instance.physical);
        Assert.False(Game.Active("LevelUp_PopUp/Kuang/xingongneng/xingongnengList/Func3"));
        // The level's own reward is credited when its box is opened.
        Game.Click("LevelUp_PopUp/BoxButton", 0.5f);
        Assert.Equal("x1000", Game.Text("BoxHave_PopUp/AllKuang/Kuang1/NumBG/Num"));
        // 5500 after the task, plus 1000 from the level box, gives 6500.
        Assert.Equal(6500, Global_Data.Instance.myMoney);
        CloseRewards();
        // Feature 4 is the market.
        Game.Click("LevelUp_PopUp/Kuang/xingongneng/xingongnengList/Func1", 0.5f);
        Assert.False(Game.Active("LevelUp_PopUp"));
        Assert.True(Game.Active("JiShi_Panel"));
        Game.NoErrors();
    }

    [Fact]
    public void TheBarracksFeatureListsTheSoldiers()
    {
        Game.Start(loading: true);
        Game.Server.State.TaskCount[0] = 1;
        Game.Server.State.Level = 3;
        // Level 3 with 290 experience, so the same task claim reaches level 4.
        Game.Server.State.Exp = 290;
        Game.Run(2);
        Game.Click("LoginUI/Login", 0.5f);
        Game.Click("Main_Panel/Target", 0.5f);
        Game.Click(Tasks + "Task1/Claim", 0.5f);
        CloseRewards();
        Assert.Equal("第四人", Game.Text("LevelUp_PopUp/Kuang/xingongneng/xingongnengList/Func2/Name/Text"));
        Game.Click("LevelUp_PopUp/Kuang/xingongneng/xingongnengList/Func3", 0.5f);
        // Soldier rows are named 1, 2 and 3 under the list content.
        Assert.Equal("步兵", Game.Text("SoldierData_Panel/SoldierView/Viewport/Content/1/Name"));
        Assert.Equal("攻擊 150", Game.Text("SoldierData_Panel/SoldierView/Viewport/Content/3/Attack"));
        Assert.Equal("生命 400", Game.Text("SoldierData_Panel/SoldierView/Viewport/Content/2/Hp"));
        Game.Click("SoldierData_Panel/Back", 0.5f);
        // Back from the soldier list returns to Target_Panel, where this flow began.
        Assert.True(Game.Active("Target_Panel"));
        Game.NoErrors();
    }

    [Fact]
    public void TheLevelThreeBiographyGuideLeadsThroughTheHubToTheFirstBiographyRecruitOnce()
    {
        // Five wins of the first story level bring a new player to level 3 (the second to level 2).
        SignIn();
        // With back: false the game stays on the level-up card instead of going back to the hub.
        Game.PlayToLevelThree(back: false);
        // The guide stays hidden until the level box is opened and its reward is closed.
        Assert.False(Game.Active("LevelUp_PopUp/Newbie"));
        Game.Click("LevelUp_PopUp/BoxButton", 0.5f);
        CloseRewards();
        Assert.Equal("主公，武將列傳已經開啟，快去看看吧！", Game.Text("LevelUp_PopUp/Newbie/Panel/Info0"));
        Game.Click("LevelUp_PopUp/Newbie");
        Game.Click("LevelUp_PopUp/Kuang/xingongneng/xingongnengList/Func1", 0.5f);
        Assert.Equal("點擊這裡進入武將列傳。", Game.Text("Main_Panel/Newbie/Panel/Info0"));
        Game.Click("Main_Panel/LieZhuan", 0.5f);
        Assert.True(Game.Active("LieZhuan_Panel"));
        // The hub guide is switched off once the biography panel opens.
        Assert.False(Game.Find("Main_Panel/Newbie").activeSelf);

        // The first stage: the soldier card, dragged, is taken only on the step's tile (1), which ends the guide.
        Game.Click("LieZhuan_Panel/BookPageView/Viewport/Content/Book1", 0.5f);
        Game.Click("LieZhuan_Panel/NewPageView/TiaoZhan", 0.5f);
        Assert.Equal("把士兵拖到指定的位置。", Game.Text("War_Panel/Newbie/Kuang/Info0"));
        Game.Click("War_Panel/AllPKPlayButton/PKzhao", 0.5f);
        Game.Click("War_Panel/ZhaoBG/ZhaoSoldierView/Viewport/Content/1");
        GameObject card = Game.Find("War_Panel/ZhaoBG/ZhaoCard");
        // Tile 2 comes first and must be refused; tile 1 is the step's tile and is accepted.
        foreach (int tile in new[] { 2, 1 })
        {
            Engine.Press(card);
            Game.Run(0.1f);
            // Map_ButtonList is zero-based, so tile N is index N - 1; the drag vector runs from
            // the card to that tile's position.
            Engine.Drag(Singleton<War_Data>.Instance.Map_ButtonList[tile - 1].transform.position - card.transform.position);
            Game.Run(0.1f);
            Engine.Release();
            Game.Run(2);
        }
        Assert.False(Singleton<War_Data>.Instance.Map_ButtonList[1].HaveChess());
        Assert.True(Singleton<War_Data>.Instance.Map_ButtonList[0].chess.isSoldier);
        Assert.False(Game.Active("War_Panel/Newbie"));
        // The finished guide is recorded in UserGuideList under this key.
        Assert.Contains("liubeiOnBattle", Global_Data.Instance.UserGuideList);

        // A reward closed at level 3 leaves the guide off; the level-4 card shows none.
        Game.Click("War_Panel/Back");
        Game.Click("War_Panel/BackKuang/YesBack", 0.5f);
        // Experience is reset so that two task claims bring the player to level 4.
        Game.Server.State.Exp = 270;
        Game.Click("Main_Panel/Target", 0.5f);
        Game.Click(Tasks + "Task1/Claim", 0.5f);
        CloseRewards();
        Game.Click(Tasks + "Task4/Claim", 0.5f);
        CloseRewards();
        Assert.Equal(4, Global_Data.Instance.level);
        Assert.True(Game.Active("LevelUp_PopUp"));
        // No guide is shown on the level-4 card.
        Assert.False(Game.Active("LevelUp_PopUp/Newbie"));
        Game.NoErrors();
    }

    [Fact]
    public void RefusalsLeaveMoneyCountsAndDaysAsTheyWere()
    {
        Game.Start(loading: true);
        Thursday();
        // 600 gold is below the 800 price, General1 is already bought, and all three free uses of
        // the first free item are spent.
        Game.Server.State.Gold = 600;
        Game.Server.State.GeneralBought[0] = 1;
        Game.Server.State.FreeWatched[0] = 3;
        Game.Run(2);
        Game.Click("LoginUI/Login", 0.5f);
        Game.Click("Main_Panel/JiShi", 0.5f);

        Game.Click("JiShi_Panel/FreeKuang/Free1", 0.5f);
        Assert.Equal("免費次數不足", Game.Text("Tips/Text"));
        Game.Click("JiShi_Panel/MoneyButton");
        Game.Click("JiShi_Panel/MoneyKuang/General1", 0.5f);
        Assert.Equal("已售罄", Game.Text("Tips/Text"));
        Game.Click("JiShi_Panel/MoneyKuang/General2", 0.5f);
        Assert.Equal("銀兩不足", Game.Text("Tips/Text"));
        Assert.False(Game.Active("BoxHave_PopUp"));
        Assert.Equal(3, Game.Server.State.FreeWatched[0]);
        // Only the pre-set purchase stays counted; the refused General2 purchase adds nothing.
        Assert.Equal(new[] { 1, 0 }, new[] { Game.Server.State.GeneralBought[0], Game.Server.State.GeneralBought[1] });
        Assert.Equal(600, Game.Server.State.Gold);
        Game.Click("JiShi_Panel/Back", 0.5f);

        // A day not yet reached is locked and takes no tap.
        Game.Click("Main_Panel/Target", 0.5f);
        Game.Click("Target_Panel/QianDaoButton", 0.5f);
        Assert.True(Game.Active(Days + "Day5/Locked"));
        Game.Click(Days + "Day5", 0.5f);
        Assert.False(Game.Active("BoxHave_PopUp"));
        Assert.Equal("", Game.Server.State.SigninDays[4]);
        // Client money still matches the 600 seeded on the server.
        Assert.Equal(600, Global_Data.Instance.myMoney);
        Game.NoErrors();
    }
}
