/*
 * Shows the end-of-level result screen and lets the player leave, replay, move on or claim an
 * ad-gated extra reward. The WIN_LOSE event, subscribed only while the panel is enabled, drives
 * onWin_Lose. On a win it works out a star count from the remaining steps, reports the finished
 * level to LevelService.finishLevel, lists the returned drops and sends an analytics event; on a
 * loss it sends a smaller report. The Next and Replay buttons both re-enter a level through
 * LevelService.enterLevel, deduct stamina, store the new levelLogId in War_Data and open
 * War_Panel. Rows created for rewards are tracked in a list so the next result can remove them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UIFrameWork;
using DG.Tweening;
using Jump.Service;
using LitJson;
using Jump.Tool;
using ThinkingAnalytics;
using System;

public class GameResults_Panel : BaseUI
{
    UnityEngine.UI.Image Win;
    UnityEngine.UI.Image Lose;
    GameObject AllStar;
    UnityEngine.UI.Text BuNum;

    UnityEngine.UI.Button BackBtn;
    UnityEngine.UI.Button NextBtn;

    UnityEngine.UI.Button RestartBtn;
    /// <summary>
    /// Reward rows instantiated under jiangli_what; onWin_Lose destroys and clears them first, so
    /// rows from an earlier result never pile up when the panel is reused.
    /// </summary>
    List<Transform> jinengTextList = new List<Transform>();
    /// <summary>
    /// Guide pointer that is shown only the first time each of the earliest sections is won.
    /// </summary>
    private Transform Hand;
    private Transform jiangli_what;

    private GameObject YinDao;
    private Text TipInfo;
    private Button TipsNo;
    private Button TipsYes;

    private Button FanBei;

    private GuideMask Newbie;
    private int WinUseTime = 0;

    string libraryID;



    void Awake()
    {
        currentUIType.type = UIFormType.Normal;
        currentUIType.mode = UIFormShowMode.Normal;
        currentUIType.lucenyType = UIFormLucenyType.Lucency;


        // The tween loops forever in Yoyo mode, so Hand pulses between its starting scale and 2
        // every half second for as long as the object lives.
        Hand = UnityHelper.Find(this.gameObject.transform, "Hand");
        Hand.transform.DOScale(2f, 0.5f).SetLoops(-1, LoopType.Yoyo);

        jiangli_what = UnityHelper.Find(this.gameObject.transform, "jiangli_what");

        Win = UnityHelper.Find(this.gameObject.transform, "Win_Quan").GetComponent<Image>();
        Lose = UnityHelper.Find(this.gameObject.transform, "Lose_Quan").GetComponent<Image>();

        BackBtn = UnityHelper.Find(this.gameObject.transform, "Back").GetComponent<Button>();
        BackBtn.onClick.AddListener(onBack);

        NextBtn = UnityHelper.Find(this.gameObject.transform, "Next").GetComponent<Button>();
        // Next picks the following section by Id and looks for it one difficulty step above
        // Global_Data.NowDifficulty. For example, with current Id 7 and NowDifficulty 0 it needs
        // an entry with Id 8 and Difficulty 1. If no entry matches, a tip is shown instead.
        NextBtn.onClick.AddListener(() =>
        {
            MusicManager.instance.playEffect("touch");
            SectionConfig SC = Global_Data.Instance.SectionList.Find(a => a.Id == Singleton<War_Data>.Instance.Now_Section_Data.Id + 1 && a.Difficulty == Global_Data.Instance.NowDifficulty + 1);
            if (SC != null)
            {
                // FenZhengLevel is indexed by chapter minus one, so chapter 2 reads
                // FenZhengLevel[1]. A player below that level gets the YinDao dialog with the
                // required level filled into the tip text, and no request is sent.
                if (Global_Data.Instance.level < Global_Data.Instance.FenZhengLevel[SC.ChapterId - 1])
                {
                    YinDao.SetActive(true);
                    TipInfo.text = "三國紛爭第" + Global_Data.Instance.NumberToChinese(SC.ChapterId) + "卷將于" + Global_Data.Instance.FenZhengLevel[SC.ChapterId - 1] + "級開啟";
                }
                else
                {
                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    dic.Add("type", 1);
                    dic.Add("section", SC.ChapterId);
                    dic.Add("level", SC.Level);
                    dic.Add("difficulty", SC.Difficulty);
                    LevelService.enterLevel(this, dic, (obj) =>
                    {
                        if ("success".Equals(CommonUtil.getStatus(obj)))
                        {
                            JsonData d = (JsonData)obj;
                            // spendPhysical is optional in the reply, so stamina is only reduced
                            // when the key exists. levelLogId is read without a check and must be
                            // present.
                            if (CommonUtil.hasKey(d["data"]["levelLogInfo"], "spendPhysical"))
                            {
                                Global_Data.Instance.physical -= int.Parse(d["data"]["levelLogInfo"]["spendPhysical"].ToString());

                            }
                            // finishLevel later sends this id back, so it ties the coming battle
                            // to the result report.
                            Singleton<War_Data>.Instance.levelLogId = d["data"]["levelLogInfo"]["levelLogId"].ToString();

                            // The broadcast runs only after War_Panel has loaded, so that panel is
                            // already listening when it receives the section. Next passes true
                            // here, while Replay passes false.
                            UIManager.instance.ShowUIasy("War_Panel", (string str) =>
                            {
                                EventCenter.Broadcast(eEventType.GAME_INFO, SC, true);
                            }, "Main_Panel");
                        }
                    });
                }
            }
            else
            {
                UIManager.instance.ShowTips("敬请期待");
            }

        });


        RestartBtn = UnityHelper.Find(this.gameObject.transform, "Replay").GetComponent<Button>();
        // Replay sends the same request as Next but for the section just played, taken from
        // War_Data.Now_Section_Data.
        RestartBtn.onClick.AddListener(() =>
        {

            MusicManager.instance.playEffect("touch");
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("type", 1);
            dic.Add("section", Singleton<War_Data>.Instance.Now_Section_Data.ChapterId);
            dic.Add("level", Singleton<War_Data>.Instance.Now_Section_Data.Level);
            dic.Add("difficulty", Singleton<War_Data>.Instance.Now_Section_Data.Difficulty);


            LevelService.enterLevel(this, dic, (obj) =>
            {
                if ("success".Equals(CommonUtil.getStatus(obj)))
                {
                    JsonData d = (JsonData)obj;
                    if (CommonUtil.hasKey(d["data"]["levelLogInfo"], "spendPhysical"))
                    {
                        Global_Data.Instance.physical -= int.Parse(d["data"]["levelLogInfo"]["spendPhysical"].ToString());

                    }
                    Singleton<War_Data>.Instance.levelLogId = d["data"]["levelLogInfo"]["levelLogId"].ToString();

                    UIManager.instance.ShowUIasy("War_Panel", (string str) =>
                    {
                        EventCenter.Broadcast(eEventType.GAME_INFO, Singleton<War_Data>.Instance.Now_Section_Data, false);
                    }, "Main_Panel");
                }
            });
        });

        BuNum = UnityHelper.Find(this.transform, "BuNum").GetComponent<Text>();

        AllStar = UnityHelper.Find(this.transform, "AllStar").gameObject;

        YinDao = UnityHelper.Find(this.transform, "YinDao").gameObject;
        TipInfo = UnityHelper.Find(YinDao.transform, "Tips").GetComponent<Text>();
        TipsNo = UnityHelper.Find(YinDao.transform, "NO").GetComponent<Button>();
        // NO only closes the YinDao dialog.
        TipsNo.onClick.AddListener(() =>
        {
            MusicManager.instance.playEffect("touch");
            YinDao.SetActive(false);
        });
        TipsYes = UnityHelper.Find(YinDao.transform, "YES").GetComponent<Button>();
        // YES closes the dialog, resets liezhuan_difficulty to 1, then requests the section list
        // for that difficulty. LieZhuan_Panel receives the reply data through ON_LIEZHUAN_UPDATE
        // once it has loaded.
        TipsYes.onClick.AddListener(() =>
        {
            MusicManager.instance.playEffect("touch");
            YinDao.SetActive(false);
            Global_Data.Instance.liezhuan_difficulty = 1;
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("difficulty", Global_Data.Instance.liezhuan_difficulty);
            LevelService.LieZhuanLoadSectionList(this, dic, (obj) =>
            {
                if ("success".Equals(CommonUtil.getStatus(obj)))
                {
                    JsonData data = (JsonData)obj;
                    Debug.Log(data.ToJson());

                    UIFrameWork.UIManager.instance.ShowUIasy("LieZhuan_Panel", (string str) =>
                    {
                        EventCenter.Broadcast(eEventType.ON_LIEZHUAN_UPDATE,data);
                    },"Main_Panel");
                }
            });

        });

        FanBei = UnityHelper.Find(this.transform, "FanBei").GetComponent<Button>();
        // The double-reward button first plays ad slot 6. Only a successful ad leads to the
        // receiveUserDoubleReward request, and its dropList goes to BoxHave_PopUp through BOX_HAVE
        // with a null second argument. The button hides itself after a successful reply, so it can
        // be claimed once per result.
        FanBei.onClick.AddListener(() =>
        {
            MusicManager.instance.playEffect("touch");
            ADManager.Instance.Play(6, (bool succ) =>
            {
                if (succ)
                {
                    LevelService.receiveUserDoubleReward(this, new Dictionary<string, object>(), (obj) =>
                    {
                        if ("success".Equals(CommonUtil.getStatus(obj)))
                        {
                            JsonData data = (JsonData)obj;
                            Debug.Log(data.ToJson());
                            data = data["data"]["dropList"];
                            UIManager.instance.ShowUI("BoxHave_PopUp", null);
                            EventCenter.Broadcast(eEventType.BOX_HAVE, data, (JsonData)null);

                            FanBei.gameObject.SetActive(false);
                        }
                    });
                    // Slot 6 is reloaded after every attempt, whether it worked or failed, so the
                    // next press has an ad ready.
                    ADManager.Instance.LoadAD(6);
                }
                else
                {
                    UIManager.instance.ShowTips("廣告正在加載中");
                    ADManager.Instance.LoadAD(6);
                }
            });
        });
    }


    /// <summary>
    /// Listening only while enabled means a hidden panel ignores WIN_LOSE. The matching
    /// RemoveListener in OnDisable stops the handler from being added twice when the panel is shown
    /// again.
    /// </summary>
    private void OnEnable()
    {
        EventCenter.AddListener<bool, bool>(eEventType.WIN_LOSE, onWin_Lose);
        
        // Preloads ad slot 6 each time the panel opens, ahead of any FanBei press.
        ADManager.Instance.LoadAD(6);
    }
    private void OnDisable()
    {
        EventCenter.RemoveListener<bool, bool>(eEventType.WIN_LOSE, onWin_Lose);
    }

    /// <summary>
    /// Shared by the Back button and the Android Escape key. Main_Panel gets ON_UPDATE only after
    /// it has loaded, with both panel names as arguments.
    /// </summary>
    void onBack()
    {
        MusicManager.instance.playEffect("touch");
        UIManager.instance.ShowUIasy("Main_Panel", (string str) =>
        {
            EventCenter.Broadcast(eEventType.ON_UPDATE, "Main_Panel", "GameResults_Panel");
        }, "GameResults_Panel");
    }

    /// <summary>
    /// win_lose selects the win or the loss branch. StoryFinish only matters on a win with three
    /// stars, where it adds storyCondition to the report.
    /// </summary>
    void onWin_Lose(bool win_lose, bool StoryFinish)
    {
        for (int i = 0; i < jinengTextList.Count; i++)
        {
            Destroy(jinengTextList[i].gameObject);
        }
        jinengTextList.Clear();

        // FanBei is hidden first and shown again only in the win branch, so a loss never offers
        // the double reward.
        FanBei.gameObject.SetActive(false);

        if (win_lose)
        {
            FanBei.gameObject.SetActive(true);
            NextBtn.gameObject.SetActive(true);
            MusicManager.instance.playEffect("win");
            // NowStep is the number of steps left, and ThreeStar holds two thresholds. With
            // ThreeStar {5, 10}: 5 or fewer steps left gives 1 star, 6 to 10 gives 2, and 11 or
            // more gives 3.
            int FinishIndex = 1;
            if (Singleton<War_Data>.Instance.NowStep > Singleton<War_Data>.Instance.ThreeStar[0] && Singleton<War_Data>.Instance.NowStep <= Singleton<War_Data>.Instance.ThreeStar[1])
            {
                FinishIndex = 2;
            }
            else if (Singleton<War_Data>.Instance.NowStep > Singleton<War_Data>.Instance.ThreeStar[1])
            {
                FinishIndex = 3;
            }

            Hand.gameObject.SetActive(false);

            // Sections with Id 4 or lower show Hand once per guide key. The key "finishLevel" plus
            // the Id is added to UserGuideList, so a later win of the same section finds it and
            // leaves Hand hidden.
            if (Singleton<War_Data>.Instance.Now_Section_Data.Id <= 4)
            {
                if (!Global_Data.Instance.UserGuideList.Contains("finishLevel"+Singleton<War_Data>.Instance.Now_Section_Data.Id))
                {
                    Global_Data.Instance.UserGuideList.Add("finishLevel" + Singleton<War_Data>.Instance.Now_Section_Data.Id);
                    Hand.gameObject.SetActive(true);
                }
            }

            #region 关卡进度数据整理

            Dictionary<string, object> finishLevelDic = new Dictionary<string, object>();

            finishLevelDic.Add("levelLogId", Singleton<War_Data>.Instance.levelLogId);
            finishLevelDic.Add("finishCondition", Singleton<War_Data>.Instance.Now_Section_Data.ConditionFinish);
            // The story condition is reported only on a three-star win. The same case sets the
            // extTarget PlayerPrefs flag for this chapter, level and difficulty to 1.
            if (StoryFinish && FinishIndex == 3)
            {
                finishLevelDic.Add("storyCondition", Singleton<War_Data>.Instance.Now_Section_Data.StoryCondition);
                PlayerPrefs.SetInt(string.Format(PlayerSaveName.Chapter_Section_extTarget, Singleton<War_Data>.Instance.Now_Section_Data.ChapterId, Singleton<War_Data>.Instance.Now_Section_Data.Level, Singleton<War_Data>.Instance.Now_Section_Data.Difficulty), 1);
            }
            finishLevelDic.Add("time", (int)Singleton<War_Data>.Instance.LevelGameTime);
            // The report sends steps used, not steps left. With NowStepMax 20 and NowStep 7, step
            // is 13.
            finishLevelDic.Add("step", Singleton<War_Data>.Instance.NowStepMax - Singleton<War_Data>.Instance.NowStep);
            finishLevelDic.Add("endStatus", Singleton<War_Data>.Instance.endStatus);
            finishLevelDic.Add("solveProcess", Singleton<War_Data>.Instance.solveProcess);
            finishLevelDic.Add("isFinishLevel", 1);

            #endregion

            LevelService.finishLevel(this, finishLevelDic, (obj) =>
            {
                if ("success".Equals(CommonUtil.getStatus(obj)))
                {
                    JsonData data = (JsonData)obj;
                    Debug.Log(data.ToJson());
                    // recoverPhysical is optional, so stamina is only added back when the reply
                    // has it.
                    if (CommonUtil.hasKey(data["data"]["levelInfo"], "recoverPhysical"))
                    {
                        Debug.Log("+++");
                        Global_Data.Instance.physical += int.Parse(data["data"]["levelInfo"]["recoverPhysical"].ToString());

                    }


                    #region 掉落
                    // Collects "name:count," pairs for the analytics event, for example
                    // "A:2,B:1,". This covers normal drops, level-up drops and story drops.
                    string item_gain = "";
                    if (CommonUtil.hasKey(data["data"]["levelInfo"], "reward"))
                    {
                        JsonData drop = data["data"]["levelInfo"]["reward"]["dropList"];


                        // Each drop gets one row. Type "1" is looked up as a HeroConfig and type
                        // "2" as an OutputConfig. Only type "2" drops are passed to
                        // Global_Data.AddResource. A drop of any other type still gets a row, but
                        // its image and text stay as the prefab has them.
                        for (int i = 0; i < drop.Count; i++)
                        {
                            Transform imageInfo = GameObject.Instantiate(ResourcesMgr.Get_Prefab("ButtonPrefabs/jianglitext"), jiangli_what).transform;

                            jinengTextList.Add(imageInfo);
                            if (drop[i]["type"].ToString() == "1")
                            {
                                HeroConfig hero = GameConfigDataBase.GetConfigData<HeroConfig>(drop[i]["id"].ToString());
                                imageInfo.GetChild(0).GetComponent<Image>().sprite = ResourcesMgr.Get_UI_NoAtlasSprite("UI_NEW/DiaoLuo/" + hero.icon + "_d");
                                imageInfo.GetChild(0).GetComponent<Image>().SetNativeSize();
                                imageInfo.GetChild(1).GetComponent<Text>().text = hero.name + "  x" + drop[i]["count"].ToString();

                                item_gain = item_gain + hero.name + ":" + drop[i]["count"].ToString() + ",";
                            }
                            else if (drop[i]["type"].ToString() == "2")
                            {
                                OutputConfig output = GameConfigDataBase.GetConfigData<OutputConfig>(drop[i]["id"].ToString());
                                imageInfo.GetChild(0).GetComponent<Image>().sprite = ResourcesMgr.Get_UI_NoAtlasSprite("UI_NEW/DiaoLuo/diaoluo_" + output.Id);
                                imageInfo.GetChild(1).GetComponent<Text>().text = output.Name + "  x" + drop[i]["count"].ToString();
                                Global_Data.Instance.AddResource(drop[i]);

                                item_gain = item_gain + output.Name + ":" + drop[i]["count"].ToString() + ",";
                            }
                        }

                        Debug.Log("有收到掉落");
                        if (CommonUtil.hasKey(data["data"]["levelInfo"]["reward"], "updateLevelInfo"))
                        {
                            Debug.Log("有升級");
                            JsonData updateLevelInfo = data["data"]["levelInfo"]["reward"]["updateLevelInfo"];
                            // Level-up rewards are added to item_gain only, with no rows.
                            // LevelUp_PopUp opens only when the upgrade dropList is not empty.
                            if (CommonUtil.hasKey(updateLevelInfo, "upgradeLevelReward")
                            && updateLevelInfo["upgradeLevelReward"]["dropList"].Count > 0)
                            {
                                drop = updateLevelInfo["upgradeLevelReward"]["dropList"];

                                for (int i = 0; i < drop.Count; i++)
                                {
                                    if (drop[i]["type"].ToString() == "1")
                                    {
                                        HeroConfig hero = GameConfigDataBase.GetConfigData<HeroConfig>(drop[i]["id"].ToString());
                                        item_gain = item_gain + hero.name + ":" + drop[i]["count"].ToString() + ",";
                                    }
                                    else if (drop[i]["type"].ToString() == "2")
                                    {
                                        OutputConfig output = GameConfigDataBase.GetConfigData<OutputConfig>(drop[i]["id"].ToString());
                                        item_gain = item_gain + output.Name + ":" + drop[i]["count"].ToString() + ",";
                                    }
                                }

                                UIManager.instance.ShowUI("LevelUp_PopUp", null);
                                EventCenter.Broadcast(eEventType.LEVEL_UP, data["data"]["levelInfo"]["reward"]["updateLevelInfo"]);

                            }
                        }
                    }


                    // Story rewards are shown in the same rows as normal drops. Each one also
                    // switches on the first child of the text object, which marks them apart from
                    // normal rows.
                    if (CommonUtil.hasKey(data["data"]["levelInfo"], "storyReward"))
                    {
                        JsonData drop = data["data"]["levelInfo"]["storyReward"]["dropList"];

                        for (int i = 0; i < drop.Count; i++)
                        {
                            Transform imageInfo = GameObject.Instantiate(ResourcesMgr.Get_Prefab("ButtonPrefabs/jianglitext"), jiangli_what).transform;

                            jinengTextList.Add(imageInfo);
                            if (drop[i]["type"].ToString() == "1")
                            {
                                HeroConfig hero = GameConfigDataBase.GetConfigData<HeroConfig>(drop[i]["id"].ToString());
                                imageInfo.GetChild(0).GetComponent<Image>().sprite = ResourcesMgr.Get_UI_NoAtlasSprite("UI_NEW/DiaoLuo/" + hero.icon + "_d");
                                imageInfo.GetChild(0).GetComponent<Image>().SetNativeSize();
                                imageInfo.GetChild(1).GetComponent<Text>().text = hero.name + "  x" + drop[i]["count"].ToString();

                                item_gain = item_gain + hero.name + ":" + drop[i]["count"].ToString() + ",";
                            }
                            else if (drop[i]["type"].ToString() == "2")
                            {
                                OutputConfig output = GameConfigDataBase.GetConfigData<OutputConfig>(drop[i]["id"].ToString());
                                imageInfo.GetChild(0).GetComponent<Image>().sprite = ResourcesMgr.Get_UI_NoAtlasSprite("UI_NEW/DiaoLuo/diaoluo_" + output.Id);
                                imageInfo.GetChild(1).GetComponent<Text>().text = output.Name + "  x" + drop[i]["count"].ToString();
                                Global_Data.Instance.AddResource(drop[i]);

                                item_gain = item_gain + output.Name + ":" + drop[i]["count"].ToString() + ",";
                            }
                            imageInfo.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
                        }
                        Debug.Log("有收到剧情掉落");

                    }

                    #endregion

                    Dictionary<string, object> thinkingDic = new Dictionary<string, object>();
                    thinkingDic.Add("reason", "挑战结束");
                    thinkingDic.Add("chapter", Singleton<War_Data>.Instance.Now_Section_Data.ChapterId + "-" + Singleton<War_Data>.Instance.Now_Section_Data.Level);
                    thinkingDic.Add("result", 1);
                    thinkingDic.Add("left_step", Singleton<War_Data>.Instance.NowStepMax - Singleton<War_Data>.Instance.NowStep);
                    thinkingDic.Add("star", FinishIndex);
                    thinkingDic.Add("item_gain", item_gain);
                    // kits_use is the WP.UseSilkBagIndex value when it is 0 or more, and an empty
                    // string otherwise.
                    if (Singleton<War_Data>.Instance.WP.UseSilkBagIndex >= 0)
                    {
                        thinkingDic.Add("kits_use", Singleton<War_Data>.Instance.WP.UseSilkBagIndex);
                    }
                    else
                    {
                        thinkingDic.Add("kits_use", "");
                    }

                    ThinkingAnalyticsAPI.Track("disputes", thinkingDic, "");

                }
            });




            // This code and the star record below run right after finishLevel is called, not
            // inside its callback. The star display and PlayerPrefs therefore do not depend on the
            // server reply succeeding.
            Win.gameObject.SetActive(true);
            Lose.gameObject.SetActive(false);
            Win.fillAmount = 0f;
            Win.DOFillAmount(1f, 1f);

            AllStar.SetActive(true);
            // AllStar must have at least three children. The first FinishIndex of them are shown
            // and the rest are hidden, so two stars shows children 0 and 1.
            for (int i = 0; i < 3; i++)
            {
                if (i < FinishIndex)
                {
                    AllStar.transform.GetChild(i).gameObject.SetActive(true);
                }
                else
                {
                    AllStar.transform.GetChild(i).gameObject.SetActive(false);
                }
            }

            #region 整理过的代码
            // Keeps the best star count for each chapter, level and difficulty, with 0 when none
            // is stored yet. The player's star total grows only by the improvement. Going from a
            // stored 1 to 3 adds 2, and a repeat at the same or a lower count adds nothing.
            int lastFinishIndex = PlayerPrefs.GetInt(string.Format(PlayerSaveName.Chapter_Section, Singleton<War_Data>.Instance.Now_Section_Data.ChapterId, Singleton<War_Data>.Instance.Now_Section_Data.Level, Singleton<War_Data>.Instance.Now_Section_Data.Difficulty), 0);

            if (FinishIndex > lastFinishIndex)
            {
                PlayerPrefs.SetInt(string.Format(PlayerSaveName.Chapter_Section, Singleton<War_Data>.Instance.Now_Section_Data.ChapterId, Singleton<War_Data>.Instance.Now_Section_Data.Level, Singleton<War_Data>.Instance.Now_Section_Data.Difficulty), FinishIndex);

                int Star = PlayerPrefs.GetInt(PlayerSaveName.Player_Star);

                Star = Star + (FinishIndex - lastFinishIndex);
                PlayerPrefs.SetInt(PlayerSaveName.Player_Star, Star);
            }
            #endregion

        }
        else
        {
            // The loss branch hides the stars, Next and Hand. It then reports isFinishLevel 0,
            // with no storyCondition and no star update.
            Win.gameObject.SetActive(false);
            Lose.gameObject.SetActive(true);
            Lose.fillAmount = 0f;
            Lose.DOFillAmount(1f, 1f);
            AllStar.SetActive(false);
            NextBtn.gameObject.SetActive(false);
            Hand.gameObject.SetActive(false);

            #region 失败时的 关卡数据结算
            Dictionary<string, object> finishLevelDic = new Dictionary<string, object>();

            finishLevelDic.Add("levelLogId", Singleton<War_Data>.Instance.levelLogId);
            finishLevelDic.Add("finishCondition", Singleton<War_Data>.Instance.Now_Section_Data.ConditionFinish);
            finishLevelDic.Add("time", (int)Singleton<War_Data>.Instance.LevelGameTime);
            finishLevelDic.Add("step", Singleton<War_Data>.Instance.NowStepMax - Singleton<War_Data>.Instance.NowStep);
            finishLevelDic.Add("endStatus", Singleton<War_Data>.Instance.endStatus);
            finishLevelDic.Add("solveProcess", Singleton<War_Data>.Instance.solveProcess);
            finishLevelDic.Add("isFinishLevel", 0);
            LevelService.finishLevel(this, finishLevelDic, (obj) =>
            {
                if ("success".Equals(CommonUtil.getStatus(obj)))
                {
                    JsonData data = (JsonData)obj;
                    Debug.Log(data.ToJson());

                    if (CommonUtil.hasKey(data["data"]["levelInfo"], "recoverPhysical"))
                    {
                        Debug.Log("+++");
                        Global_Data.Instance.physical += int.Parse(data["data"]["levelInfo"]["recoverPhysical"].ToString());

                    }
                    Dictionary<string, object> thinkingDic = new Dictionary<string, object>();
                    thinkingDic.Add("reason", "挑战结束");
                    thinkingDic.Add("chapter", Singleton<War_Data>.Instance.Now_Section_Data.ChapterId + "-" + Singleton<War_Data>.Instance.Now_Section_Data.Level);
                    thinkingDic.Add("result", 0);
                    thinkingDic.Add("left_step", Singleton<War_Data>.Instance.NowStepMax - Singleton<War_Data>.Instance.NowStep);
                    // A loss sends empty strings for star, item_gain and kits_use, where a win
                    // sends values.
                    thinkingDic.Add("star", "");
                    thinkingDic.Add("item_gain", "");
                    thinkingDic.Add("kits_use", "");

                    ThinkingAnalyticsAPI.Track("disputes", thinkingDic, "");

                }
            });
            #endregion
        }

        #region 获取当前的剩余步数
        // NowStep can go below zero, so the shown count is clamped at 0.
        if (Singleton<War_Data>.Instance.NowStep <= 0)
        {
            BuNum.text = "剩餘步數：" + 0;
        }
        else
        {
            BuNum.text = "剩餘步數：" + Singleton<War_Data>.Instance.NowStep;
        }
        #endregion

    }
    /// <summary>
    /// On Android the Escape key acts like the Back button.
    /// </summary>
    void Update()
    {
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
            onBack();
    }
    /// <summary>
    /// BeginAni and EndAni have no body, so this panel adds no show or hide animation of its own.
    /// </summary>
    public override void BeginAni()
    {

    }

    public override void EndAni()
    {

    }

}
