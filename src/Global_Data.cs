using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// The player's profile, settings and config lists shared by the screens.
/// </summary>
public class Global_Data : Singleton<Global_Data>
{
    public static string systemLanguage = "Chinese";
    public static string Base_VERSION_Answer = "1.0.0";

    public bool canLogic;
    public string loginType = "yk";
    public string UpdateURL = "";

    //配置
    public List<NewbieConfig> NewbieList = new List<NewbieConfig>();
    public List<TalkConfig> TalkList = new List<TalkConfig>();
    public List<SectionConfig> SectionList = new List<SectionConfig>();

    //新手引导
    public List<NewbieConfig> NewbieThisTimeList = new List<NewbieConfig>();
    public int NewbieThisTimeIndex;
    public string NowNewBie = "";
    public List<string> UserGuideList = new List<string>();

    //玩家
    public string Name = "";
    public string Icon = "";
    public bool isModifyName;
    public int level = 1;
    public int curExp;
    public int maxExp;
    public int myMoney;
    public int physical;
    public int physicalMax;
    public DateTime physicalUpdateTime;
    public int[] SilkBagMoney = new int[5];
    public int[] commander = new int[4];
    public int generalPositionCount;
    public int generalSkillStoneCount;
    public int userLevelTotalScore;
    public int levelTotalScore;
    public int userGeneralTotalScore;
    public int generalLevelTotalScore;

    //关卡
    public int NowDifficulty;
    public int liezhuan_difficulty = 1;
    // Player level that opens each chapter of the story, indexed by ChapterId - 1.
    public int[] FenZhengLevel = new int[] { 1, 5, 10, 15, 20, 25, 30, 35, 40, 45 };

    //设置
    public bool ShowAnimation = true;
    public bool isShowColor;
    public bool isIdenticalNum;
    public bool isCandidateColor;
    public bool isAutoKeyboard;
    public bool isTouchVibration = true;
    public bool isAcoustics = true;

    /// <summary>The saved settings and admin mode (MineChange_Panel's "canLogic") apply from the start.</summary>
    public Global_Data()
    {
        GetGameSetting();
        canLogic = PlayerPrefs.GetInt("canLogic") == 1;
    }

    /// <summary>
    /// Reads the settings Setting_Panel saved ("True"/"False"); an unsaved one keeps its value.
    /// </summary>
    public void GetGameSetting()
    {
        ShowAnimation = ReadSetting("ShowAnimation", ShowAnimation);
        isShowColor = ReadSetting("isShowColor", isShowColor);
        isIdenticalNum = ReadSetting("isIdenticalNum", isIdenticalNum);
        isCandidateColor = ReadSetting("isCandidateColor", isCandidateColor);
        isAutoKeyboard = ReadSetting("isAutoKeyboard", isAutoKeyboard);
        isTouchVibration = ReadSetting("isTouchVibration", isTouchVibration);
        isAcoustics = ReadSetting("isAcoustics", isAcoustics);
    }

    bool ReadSetting(string key, bool value)
    {
        bool saved;
        if (bool.TryParse(PlayerPrefs.GetString(key), out saved))
            return saved;
        return value;
    }

    /// <summary>
    /// Credits one drop {type, id, count} of type "2" (OutputConfig ids); heroes (type "1") are
    /// kept by the server.
    /// </summary>
    public void AddResource(JsonData dropItem)
    {
        if (dropItem == null || dropItem["type"].ToString() != "2")
            return;
        int id, count;
        if (!int.TryParse(dropItem["id"].ToString(), out id) || !int.TryParse(dropItem["count"].ToString(), out count))
            return;
        // Item ids as the server hands them out: 1 money, 2 stamina, 3-7 tips1-5, 8-11
        // commander1-4 (stored at the indexes Mine_Panel reads), 12 skill stones.
        switch (id)
        {
            case 1:
                myMoney += count;
                break;
            case 2:
                physical += count;
                break;
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
                SilkBagMoney[id - 3] += count;
                break;
            case 8:
                commander[1] += count;
                break;
            case 9:
                commander[0] += count;
                break;
            case 10:
                commander[2] += count;
                break;
            case 11:
                commander[3] += count;
                break;
            case 12:
                generalSkillStoneCount += count;
                break;
        }
    }

    /// <summary>
    /// 1 → 一, 10 → 十, 21 → 二十一, 105 → 一百零五.
    /// </summary>
    public string NumberToChinese(int number)
    {
        string[] digits = { "零", "一", "二", "三", "四", "五", "六", "七", "八", "九" };
        string[] units = { "", "十", "百", "千", "万" };
        if (number < 0)
            return "负" + NumberToChinese(-number);
        if (number < 10)
            return digits[number];
        if (number < 20)
            return "十" + (number % 10 == 0 ? "" : digits[number % 10]);
        if (number >= 100000)
            return number.ToString();
        string text = number.ToString();
        string result = "";
        bool zero = false;
        for (int i = 0; i < text.Length; i++)
        {
            int d = text[i] - '0';
            int unit = text.Length - 1 - i;
            if (d == 0)
            {
                zero = true;
                continue;
            }
            if (zero)
                result += digits[0];
            zero = false;
            result += digits[d] + units[unit];
        }
        return result;
    }
}
