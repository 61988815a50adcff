/*
 * Shows score-reward rows in a scroll view, filled from JsonData that arrives with a game type
 * through the ON_JIANGLI event. Rows are cloned from the content's first child, and each row's
 * index matches its reward id in a parallel list. A later message of the same type reuses the
 * rows, while a different type destroys them first. Each chest shows closed, animated for opened
 * rewards, or open for collected ones. Tapping a row sends its reward id to LevelService and, on
 * success, marks it open and shows the drop popup.
 */
using Jump.Service;
using Jump.Tool;
using LitJson;
using System;
using System.Collections.Generic;
using UIFrameWork;
using UnityEngine;
using UnityEngine.UI;

public class JiangLi_Panel : BaseUI
{
    Button Back;
    ScrollRect JiangLiView;
    /// <summary>
    /// Parallel lists: button i and id i describe the same reward row.
    /// </summary>
    private List<Button> scoreRewardListButton = new List<Button>();
    private List<string> scoreRewardListId = new List<string>();
    /// <summary>
    /// Kept from the last message that carried it; reused when a message omits it.
    /// </summary>
    int totalScore;
    int GameType;
    private void Awake()
    {
        currentUIType.type = UIFormType.Normal;
        currentUIType.mode = UIFormShowMode.Normal;
        currentUIType.lucenyType = UIFormLucenyType.Lucency;
        Back = UnityHelper.Find(transform, "Back").GetComponent<Button>();
        Back.onClick.AddListener(onClose);
        JiangLiView = UnityHelper.Find(transform, "JiangLiView").GetComponent<ScrollRect>();
        EventCenter.AddListener<JsonData, int>(eEventType.ON_JIANGLI, OnJiangLi);
    }

    private void OnDestroy()
    {
        EventCenter.RemoveListener<JsonData, int>(eEventType.ON_JIANGLI, OnJiangLi);
    }

    private void OnJiangLi(JsonData data, int Type)
    {
        // A type change destroys the rows so they are rebuilt for the new list.
        if (GameType != Type)
        {
            for (int i = 0; i < scoreRewardListButton.Count; i++)
                GameObject.Destroy(scoreRewardListButton[i].gameObject);
            scoreRewardListButton.Clear();

        }
        GameType = Type;
        if (CommonUtil.hasKey(data["data"], "totalScore"))
        {
            totalScore = int.Parse(data["data"]["totalScore"].ToString());
        }
        JsonData scoreRewardList = data["data"]["scoreRewardList"];
        scoreRewardListId.Clear();
        // Rows are created only when none exist. Later messages refill existing rows in place,
        // skip entries beyond the row count, and leave extra rows with their earlier content.
        bool needCreate = false;
        if (scoreRewardListButton.Count <= 0)
            needCreate = true;

        for (int i = 0; i < scoreRewardList.Count; i++)
        {
            Button b;
            if (needCreate)
            {
                // Clones the first child of the content as the row template and activates each
                // clone.
                b = GameObject.Instantiate(JiangLiView.content.GetChild(0), JiangLiView.content).GetComponent<Button>();
                b.gameObject.SetActive(true);
                scoreRewardListButton.Add(b);
                // Copies i so that each click handler captures its own row index.
                int Index = i;
                b.onClick.AddListener(() => OnButton(Index));
            }
            else
            {
                if (i >= scoreRewardListButton.Count)
                    continue;
                b = scoreRewardListButton[i];
            }

            // Uses only the first '|' entry of desc, split on ':' into a config id and a count, so
            // 1001:5 would look up config 1001 and show x5.
            string[] descDate= scoreRewardList[i]["desc"].ToString().Split('|');
            OutputConfig _OutputConfigDate = GameConfigDataBase.GetConfigData<OutputConfig>(descDate[0].Split(':')[0], null);


          b.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = _OutputConfigDate.Name + "  x" + descDate[0].Split(':')[1];
            b.transform.GetChild(0).GetComponent<Image>().sprite = ResourcesMgr.Get_UI_NoAtlasSprite("UI_NEW/Mine/ziyuan_"+ _OutputConfigDate.Id);
            b.transform.GetChild(2).GetChild(0).GetComponent<Text>().text = totalScore + "/" + scoreRewardList[i]["score"].ToString();
            scoreRewardListId.Add(scoreRewardList[i]["scoreRewardId"].ToString());
            // Resets the chest to closed and still; the opened and getted loops below override it
            // per id.
            b.transform.GetChild(3).GetComponent<Animation>().enabled = false;
            b.transform.GetChild(3).GetComponent<Image>().sprite = ResourcesMgr.Get_UI_NoAtlasSprite("UI_NEW/LieZhuanUI/Box_Close");
        }
        // Three rows per line at 250 units each, plus 50: seven rows make three lines, giving 800.
        JiangLiView.content.sizeDelta = new Vector2(0, (scoreRewardListButton.Count / 3 + (scoreRewardListButton.Count % 3 > 0 ?  1: 0 )) * 250 +50);

        JsonData scoreRewardOpenedList = data["data"]["scoreRewardOpenedList"];
        for(int i = 0; i < scoreRewardOpenedList.Count; i++)
        {
            // Opened ids are applied before getted ids, so an id in both lists ends as a still,
            // open chest.
            int Index = scoreRewardListId.FindIndex((string a) => { return a == scoreRewardOpenedList[i]["scoreRewardId"].ToString(); });
            Transform b = scoreRewardListButton[Index].transform;
            b.GetChild(3).gameObject.SetActive(true);
            b.GetChild(3).GetComponent<Image>().sprite = ResourcesMgr.Get_UI_NoAtlasSprite("UI_NEW/LieZhuanUI/Box_Close");
            b.GetChild(3).GetComponent<Animation>().enabled = true;
            b.GetChild(3).GetComponent<Animation>().Play();
        }
        JsonData scoreRewardGettedList = data["data"]["scoreRewardGettedList"];
        for (int i = 0; i < scoreRewardGettedList.Count; i++)
        {
            int Index = scoreRewardListId.FindIndex((string a) => { return a == scoreRewardGettedList[i]["scoreRewardId"].ToString(); });
            Transform b = scoreRewardListButton[Index].transform;
            b.GetChild(3).gameObject.SetActive(true);
            b.GetChild(3).GetComponent<Image>().sprite = ResourcesMgr.Get_UI_NoAtlasSprite("UI_NEW/LieZhuanUI/Box_Open");
            b.GetChild(3).GetComponent<Animation>().enabled = false;
        }
    }

    /// <summary>
    /// The reward id is read at tap time, so it follows the latest message that refilled this row.
    /// </summary>
    private void OnButton(int Index)
    {
        MusicManager.instance.playEffect("touch", 0);
        string scoreRewardId = scoreRewardListId[Index];
        // Type 0 claims through the level reward service; any other type uses the LieZhuan variant
        // with the same request shape.
        if(GameType ==0)
        {           
            Dictionary<string, object> valuePairs = new Dictionary<string, object>();
            valuePairs.Add("scoreRewardId", scoreRewardId);
            LevelService.recieveLevelScoreReward(this, valuePairs, delegate (object obj)
            {
                // Only a success marks the row open and shows the drops; other replies leave the
                // row unchanged.
                if (CommonUtil.getStatus(obj) == "success")
                {
                    JsonData data = (JsonData)obj;
                    Debug.Log(data.ToJson());
                    Transform b = scoreRewardListButton[Index].transform;
                    b.GetChild(3).gameObject.SetActive(true);
                    b.GetChild(3).GetComponent<Image>().sprite = ResourcesMgr.Get_UI_NoAtlasSprite("UI_NEW/LieZhuanUI/Box_Open");
                    b.GetChild(3).GetComponent<Animation>().enabled = false;
                    JsonData dropList = data["data"]["dropList"];
                    UIManager.instance.ShowUI("BoxHave_PopUp", null);
                    EventCenter.Broadcast<JsonData, JsonData>(eEventType.BOX_HAVE, dropList, null);
                }
            });
        }
        else
        {
            Dictionary<string, object> valuePairs = new Dictionary<string, object>();
            valuePairs.Add("scoreRewardId", scoreRewardId);
            LevelService.LieZhuanrecieveLevelScoreReward(this, valuePairs, delegate (object obj)
            {
                if (CommonUtil.getStatus(obj) == "success")
                {
                    JsonData data = (JsonData)obj;
                    Debug.Log(data.ToJson());
                    Transform b = scoreRewardListButton[Index].transform;
                    b.GetChild(3).gameObject.SetActive(true);
                    b.GetChild(3).GetComponent<Image>().sprite = ResourcesMgr.Get_UI_NoAtlasSprite("UI_NEW/LieZhuanUI/Box_Open");
                    b.GetChild(3).GetComponent<Animation>().enabled = false;
                    JsonData dropList = data["data"]["dropList"];
                    UIManager.instance.ShowUI("BoxHave_PopUp", null);
                    EventCenter.Broadcast<JsonData, JsonData>(eEventType.BOX_HAVE, dropList, null);
                }
            });
        }



    }

    public override void BeginAni()
    {

    }

    public override void EndAni()
    {

    }

    /// <summary>
    /// Closing plays the touch sound before the panel is closed through the UI framework.
    /// </summary>
    private void onClose()
    {
        MusicManager.instance.playEffect("touch", 0);
        this.CloseUI(delegate (string str){ }, true);
    }
}
