/*
 * Runs the lineup screen. Six slot buttons across the top mirror
 * Singleton<War_Data>.Instance.ShangZhenIndex, where a negative value marks a locked slot, 0 an
 * empty one, and any other value the id of the hero placed there. A scroll list holds one
 * WuJiangButton per HeroConfig, split into owned and unowned groups. Awake builds both sets of
 * buttons and subscribes to EventCenter events; UpdateIhave, run when OnUpdate sees this panel
 * opened from certain pages, pulls the owned list from WujiangService and redraws everything.
 * Placing or removing a hero arrives through the BUZHEN_TIHUAN event, and each change updates
 * ShangZhenIndex, ShangZhenList and the slot visuals at once while the matching server request's
 * reply is only logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UIFrameWork;
using DG.Tweening;
using Jump.Tool;
using Jump.Service;

public class BuZhen_Panel : BaseUI
{
    Button Back;
    Button JiaCheng;
    Transform ShangZhenList;
    ScrollRect WuJiangList;
    Transform yihuode;
    Transform weihuode;
    Transform weihuodename;
    GameObject TiHuan;
    Button NoTihuan;
    private List<HeroConfig> HeroConfigList = new List<HeroConfig>();
    /// <summary>
    /// The six slot buttons, in child order; position i here is position i of ShangZhenIndex, so
    /// the two must stay aligned.
    /// </summary>
    List<WuJiangButton> WJB_shangzhen = new List<WuJiangButton>();
    /// <summary>
    /// One button per HeroConfig, created once in Awake and later only moved between the owned and
    /// unowned groups, never recreated.
    /// </summary>
    List<WuJiangButton> WJBAllList = new List<WuJiangButton>();
    /// <summary>
    /// True while a hero waits to replace a filled slot; it blocks taps on the hero list and
    /// changes what a slot tap does.
    /// </summary>
    bool isTihuan;
    /// <summary>
    /// The hero button most recently sent through BUZHEN_TIHUAN; in replace mode it is the hero
    /// that goes into the tapped slot.
    /// </summary>
    WuJiangButton tihuanWJB;
    private void Awake()
    {
        currentUIType.type = UIFormType.Normal;
        currentUIType.mode = UIFormShowMode.Normal;
        currentUIType.lucenyType = UIFormLucenyType.Lucency;
        Back = UnityHelper.Find(transform, "Back").GetComponent<Button>();
        Back.onClick.AddListener(onClose);
        ShangZhenList = UnityHelper.Find(transform, "ShangZhenList");
        // Assumes ShangZhenList has at least six children; WJB is declared inside the loop, so
        // each click closure captures its own slot button.
        for (int i = 0; i < 6; i++)
        {
            WuJiangButton WJB = ShangZhenList.GetChild(i).gameObject.AddComponent<WuJiangButton>();
            WJB.isShangzhen = true;
            WJB.onClick.AddListener(() =>
            {
                onShangZhen(WJB);
            });
            WJB_shangzhen.Add(WJB);
        }
        WuJiangList = UnityHelper.Find(transform, "WuJiangList").GetComponent<ScrollRect>();
        TiHuan = UnityHelper.Find(transform, "TiHuan").gameObject;
        NoTihuan = TiHuan.GetComponent<Button>();
        NoTihuan.onClick.AddListener(() =>
        {
            isTihuan = false;
            TiHuan.gameObject.SetActive(false);
        });
        yihuode = UnityHelper.Find(WuJiangList.content, "yihuode");
        weihuode = UnityHelper.Find(WuJiangList.content, "weihuode");
        weihuodename = UnityHelper.Find(WuJiangList.content, "weihuodename");
        // These listeners are added here; removing them is left to code outside this method.
        EventCenter.AddListener<WuJiangButton, bool>(eEventType.BUZHEN_TIHUAN, onBuzhenTihuan);
        EventCenter.AddListener<HeroData>(eEventType.QIANGHUA_BACK, onQiangHuaBack);
        EventCenter.AddListener<string, string>(eEventType.ON_UPDATE, OnUpdate);
        HeroConfigList = GameConfigDataBase.GetConfigDatas<HeroConfig>(null);
        // Every configured hero starts under the unowned group with its lock and empty-slot
        // overlays hidden; UpdateIhave later moves owned ones to yihuode.
        for (int i = 0; i < HeroConfigList.Count; i++)
        {
            WuJiangButton WJB = Instantiate(ResourcesMgr.Get_Prefab("ButtonPrefabs/WuJiangBtn"), weihuode).AddComponent<WuJiangButton>();
            WJB.Logic.gameObject.SetActive(false);
            WJB.NoShangzhen.SetActive(false);
            WJB.IconAll.gameObject.SetActive(true);
            WJB.WuJiangId = HeroConfigList[i].Id;
            WJB.Icon.sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(HeroConfigList[i].icon);
            // Camp sprites are zero-based: a config camp of 1 loads "Camp_0", and CampIndex stores
            // the same shifted value.
            WJB.Camp.sprite = ResourcesMgr.Get_UI_NoAtlasSprite("UI_NEW/BuZhen/Camp_" + (HeroConfigList[i].camp - 1).ToString());
            WJB.CampIndex = HeroConfigList[i].camp - 1;
            WJB.Name.text = HeroConfigList[i].name;
            WJB.onClick.AddListener(() =>
            {
                onHaveList(WJB);
            });
            WJBAllList.Add(WJB);
        }
        JiaCheng = UnityHelper.Find(transform, "JiaCheng").GetComponent<Button>();
        JiaCheng.onClick.AddListener(() =>
        {
            // Once ZuHe_Panel is shown, ON_UPDATE is sent with that panel as the target, so this
            // panel's own OnUpdate ignores it because the page name differs.
            UIManager.instance.ShowUIasy("ZuHe_Panel", (str) => {
                EventCenter.Broadcast(eEventType.ON_UPDATE, "ZuHe_Panel", "BuZhen_Panel");
            }, "BuZhen_Panel");
        });
    }

    //布阵替换
    void onBuzhenTihuan(WuJiangButton WuJiangButton, bool isShang)
    {
        tihuanWJB = WuJiangButton;
        // isShang true means put the hero on; false means take it off.
        if (isShang)
        {
            // IndexOf picks the lowest empty slot. With ShangZhenIndex [12, 0, 0, -1, -1, -1],
            // index is 1 and the server gets position 2, since positions sent are one-based.
            if (Singleton<War_Data>.Instance.ShangZhenIndex.Contains(0))
            {
                int index = Singleton<War_Data>.Instance.ShangZhenIndex.IndexOf(0);
                HeroData headData = Singleton<War_Data>.Instance.IHaveList.Find((a) => { return a.Id == tihuanWJB.WuJiangId; });
                // ShangZhenList holds a deep copy, so later edits to the IHaveList entry do not
                // reach the placed copy; onQiangHuaBack refreshes only the labels.
                HeroData ShangZhenHeroData = CommonUtil.DeepCopyByReflect(headData);
                Singleton<War_Data>.Instance.ShangZhenList.Add(ShangZhenHeroData);
                Debug.Log(WuJiangButton.WuJiangId);
                Singleton<War_Data>.Instance.ShangZhenIndex[index] = WuJiangButton.WuJiangId;
                WJB_shangzhen[index].WuJiangId = WuJiangButton.WuJiangId;
                WJB_shangzhen[index].Logic.gameObject.SetActive(false);
                WJB_shangzhen[index].NoShangzhen.SetActive(false);
                WJB_shangzhen[index].IconAll.gameObject.SetActive(true);
                WJB_shangzhen[index].Camp.gameObject.SetActive(true);
                WJB_shangzhen[index].Icon.sprite = WuJiangButton.Icon.sprite;
                WJB_shangzhen[index].CampIndex = WuJiangButton.CampIndex;
                WJB_shangzhen[index].Camp.sprite = WuJiangButton.Camp.sprite;
                WJB_shangzhen[index].Name.text = WuJiangButton.Name.text;
                WJB_shangzhen[index].Level.text = WuJiangButton.Level.text;
                // The cost row key is capped: level 18 gives 18+1 = 19 < 20, so key "18"; level 19
                // or higher gives 20 or more, so key "19". The shown count is one less than the
                // stored count.
                WJB_shangzhen[index].Suipain.text = (ShangZhenHeroData.count - 1).ToString() + "/" + GameConfigDataBase.GetConfigData<HeroXiaoHaoConfig>(ShangZhenHeroData.level + 1 >= 20 ? 19.ToString() : ShangZhenHeroData.level.ToString()).GetValue("carNum" + ShangZhenHeroData.quality);
                Dictionary<string, object> updateUserGeneralOnBattle = new Dictionary<string, object>();
                updateUserGeneralOnBattle.Add("generalId", WuJiangButton.WuJiangId);
                updateUserGeneralOnBattle.Add("position", index + 1);
                WujiangService.updateUserGeneralOnBattle(this, updateUserGeneralOnBattle, (obj) =>
                {
                    if (CommonUtil.getStatus(obj) == "success")
                    {
                        Debug.Log(((LitJson.JsonData)obj).ToJson());
                    }
                });
            }
            else
            {
                Debug.Log("lalalallalala");
                // No empty slot remains, so the panel switches to replace mode and previews the
                // hero in the TiHuan overlay; the next tap on a filled slot completes the swap in
                // onShangZhen, and tapping the overlay cancels it.
                isTihuan = true;
                TiHuan.gameObject.SetActive(true);
                // These child paths are fixed positions inside the overlay's hierarchy; reordering
                // its children breaks these lookups.
                TiHuan.transform.GetChild(0).GetChild(2).GetChild(0).GetComponent<Image>().sprite = WuJiangButton.Icon.sprite;
                TiHuan.transform.GetChild(0).GetChild(5).GetComponent<Image>().sprite = WuJiangButton.Camp.sprite;
                TiHuan.transform.GetChild(0).GetChild(2).GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = WuJiangButton.Name.text;
                TiHuan.transform.GetChild(0).GetChild(2).GetChild(0).GetChild(0).GetChild(1).GetComponent<Text>().text = WuJiangButton.Level.text;
            }
        }
        else
        {
            // The removal request is sent even if the hero is not found locally; local state
            // changes only when it is in ShangZhenList.
            Dictionary<string, object> offUserGeneralOnBattle = new Dictionary<string, object>();
            offUserGeneralOnBattle.Add("generalId", WuJiangButton.WuJiangId);
            WujiangService.offUserGeneralOnBattle(this, offUserGeneralOnBattle, (obj) =>
            {
                if (CommonUtil.getStatus(obj) == "success")
                {
                    Debug.Log(((LitJson.JsonData)obj).ToJson());
                }
            });
            HeroData shangzhenIhave = Singleton<War_Data>.Instance.ShangZhenList.Find((a) => { return a.Id == WuJiangButton.WuJiangId; });
            if (shangzhenIhave != null)
            {
                int index = Singleton<War_Data>.Instance.ShangZhenIndex.IndexOf(WuJiangButton.WuJiangId);
                Singleton<War_Data>.Instance.ShangZhenList.Remove(shangzhenIhave);
                // A removed hero's slot goes back to 0, the empty state, and not to the locked
                // state.
                Singleton<War_Data>.Instance.ShangZhenIndex[index] = 0;
                WJB_shangzhen[index].WuJiangId = 0;
                WJB_shangzhen[index].Logic.gameObject.SetActive(false);
                WJB_shangzhen[index].NoShangzhen.SetActive(true);
                WJB_shangzhen[index].IconAll.gameObject.SetActive(false);
                WJB_shangzhen[index].Camp.gameObject.SetActive(false);
                WJB_shangzhen[index].Suipain.text = "";
            }
        }
        // Runs after every add, replace preview or removal so the on-lineup markers in the list
        // match ShangZhenList.
        UpdateHeroList();
    }

    /// <summary>
    /// Refreshes name, level and count text for one hero in its slot, if placed, and in the list,
    /// leaving icon and camp untouched.
    /// </summary>
    void onQiangHuaBack(HeroData HD)
    {
        if (HD != null)
        {
            if (Singleton<War_Data>.Instance.ShangZhenIndex.Contains(HD.Id))
            {
                int index = Singleton<War_Data>.Instance.ShangZhenIndex.FindIndex(a => a == HD.Id);
                WJB_shangzhen[index].Name.text = HD.name;
                WJB_shangzhen[index].Level.text = "Lv." + HD.level.ToString();
                WJB_shangzhen[index].Suipain.text = (HD.count - 1).ToString() + "/" + GameConfigDataBase.GetConfigData<HeroXiaoHaoConfig>(HD.level + 1 >= 20 ? 19.ToString() : HD.level.ToString()).GetValue("carNum" + HD.quality);
            }
            WuJiangButton WJB = WJBAllList.Find(a => a.WuJiangId == HD.Id);
            if (WJB != null)
            {
                WJB.Name.text = HD.name;
                WJB.Level.text = "Lv." + HD.level.ToString();
                WJB.Suipain.text = (HD.count - 1).ToString() + "/" + GameConfigDataBase.GetConfigData<HeroXiaoHaoConfig>(HD.level + 1 >= 20 ? 19.ToString() : HD.level.ToString()).GetValue("carNum" + HD.quality);
            }
        }
    }

    /// <summary>
    /// Shows the on-lineup marker on each list button whose hero id appears in ShangZhenList;
    /// membership is checked by id, not by slot.
    /// </summary>
    void UpdateHeroList()
    {
        for (int i = 0; i < WJBAllList.Count; i++)
        {
            if (Singleton<War_Data>.Instance.ShangZhenList.Find((a) => { return a.Id == WJBAllList[i].WuJiangId; }) != null)
            {
                WJBAllList[i].Shangzhen.SetActive(true);
            }
            else
            {
                WJBAllList[i].Shangzhen.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Requests the owned hero list and, on a "success" status, rebuilds IHaveList from it, then
    /// redraws the slots and the owned and unowned groups.
    /// </summary>
    void UpdateIhave()
    {
        WujiangService.getUserGeneralList(this, null, (obj) =>
        {
            if (CommonUtil.getStatus(obj) == "success")
            {
                LitJson.JsonData VitualData;
                VitualData = (LitJson.JsonData)obj;
                Debug.Log(VitualData.ToJson());
                // The number of unlocked slots comes from the server on every refresh and is
                // stored globally before the slot loop uses it.
                Global_Data.Instance.generalPositionCount = int.Parse(VitualData["data"]["generalPositionCount"].ToString());
                Singleton<War_Data>.Instance.IHaveList.Clear();
                for (int i = 0; i < VitualData["data"]["userGeneralList"].Count; i++)
                {
                    HeroData headData = new HeroData();
                    headData.Init(VitualData["data"]["userGeneralList"][i]);
                    Singleton<War_Data>.Instance.IHaveList.Add(headData);
                }
                Debug.Log("解锁位置个数" + Global_Data.Instance.generalPositionCount);
                for (int i = 0; i < Singleton<War_Data>.Instance.ShangZhenIndex.Count; i++)
                {
                    WJB_shangzhen[i].gameObject.SetActive(true);
                    // Slots at or past the unlocked count are forced to -1. With a count of 3,
                    // slots 3, 4 and 5 become locked whatever they held before.
                    if (i >= Global_Data.Instance.generalPositionCount)
                    {
                        Singleton<War_Data>.Instance.ShangZhenIndex[i] = -1;
                    }
                    if (Singleton<War_Data>.Instance.ShangZhenIndex[i] < 0)
                    {
                        WJB_shangzhen[i].Logic.gameObject.SetActive(true);
                        WJB_shangzhen[i].IconAll.gameObject.SetActive(false);
                        WJB_shangzhen[i].NoShangzhen.SetActive(false);
                        WJB_shangzhen[i].Camp.gameObject.SetActive(false);
                    }
                    else if (Singleton<War_Data>.Instance.ShangZhenIndex[i] == 0)
                    {
                        WJB_shangzhen[i].Logic.gameObject.SetActive(false);
                        WJB_shangzhen[i].IconAll.gameObject.SetActive(false);
                        WJB_shangzhen[i].NoShangzhen.SetActive(true);
                        WJB_shangzhen[i].Camp.gameObject.SetActive(false);
                    }
                    else
                    {
                        WJB_shangzhen[i].Logic.gameObject.SetActive(false);
                        WJB_shangzhen[i].NoShangzhen.SetActive(false);
                        WJB_shangzhen[i].IconAll.gameObject.SetActive(true);
                        WJB_shangzhen[i].Camp.gameObject.SetActive(true);
                        // A positive slot value must match an id in the freshly rebuilt IHaveList,
                        // since heroData is dereferenced right after.
                        HeroData heroData = Singleton<War_Data>.Instance.IHaveList.Find((a) => { return a.Id == Singleton<War_Data>.Instance.ShangZhenIndex[i]; });
                        WJB_shangzhen[i].Icon.sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(heroData.icon);
                        WJB_shangzhen[i].Camp.sprite = ResourcesMgr.Get_UI_NoAtlasSprite("UI_NEW/BuZhen/Camp_" + (heroData.camp - 1).ToString());
                        WJB_shangzhen[i].CampIndex = heroData.camp - 1;
                        WJB_shangzhen[i].Name.text = heroData.name;
                        WJB_shangzhen[i].Level.text = "Lv." + heroData.level.ToString();
                        WJB_shangzhen[i].WuJiangId = heroData.Id;
                        WJB_shangzhen[i].Suipain.text = (heroData.count - 1).ToString() + "/" + GameConfigDataBase.GetConfigData<HeroXiaoHaoConfig>(heroData.level + 1 >= 20 ? 19.ToString() : heroData.level.ToString()).GetValue("carNum" + heroData.quality);
                    }
                }
                for (int i = 0; i < WJBAllList.Count; i++)
                {
                    HeroData wujiangshow = Singleton<War_Data>.Instance.IHaveList.Find((a) => { return a.Id == WJBAllList[i].WuJiangId; });
                    if (wujiangshow != null)
                    {
                        WJBAllList[i].Logic.gameObject.SetActive(false);
                        WJBAllList[i].NoShangzhen.SetActive(false);
                        WJBAllList[i].IconAll.gameObject.SetActive(true);
                        WJBAllList[i].Icon.GetComponent<Coffee.UIEffects.UIEffect>().effectMode = Coffee.UIEffects.EffectMode.None;
                        WJBAllList[i].Name.text = wujiangshow.name;
                        WJBAllList[i].Level.text = "Lv." + wujiangshow.level.ToString();
                        // Reparenting before the layout math lets the childCount values below
                        // reflect the new owned and unowned split.
                        WJBAllList[i].transform.parent = yihuode;
                        WJBAllList[i].Suipain.text = (wujiangshow.count - 1).ToString() + "/" + GameConfigDataBase.GetConfigData<HeroXiaoHaoConfig>(wujiangshow.level + 1 >= 20 ? 19.ToString() : wujiangshow.level.ToString()).GetValue("carNum" + wujiangshow.quality);
                    }
                    else
                    {
                        WJBAllList[i].Icon.GetComponent<Coffee.UIEffects.UIEffect>().effectMode = Coffee.UIEffects.EffectMode.Grayscale;
                        WJBAllList[i].transform.parent = weihuode;
                    }
                }
                // Rows are six wide at 330 units each, counting a partial row as full. With 8
                // owned heroes that is 1 full row plus 1 partial, so 660, and the unowned group
                // sits at y = -200 - 660 = -860.
                weihuode.transform.localPosition = new Vector3(0, -200 - 330 * (yihuode.childCount / 6) - (yihuode.childCount % 6 > 0 ? 330 : 0), 0);
                weihuodename.transform.localPosition = new Vector3(-562, -150 - 330 * (yihuode.childCount / 6) - (yihuode.childCount % 6 > 0 ? 330 : 0), 0);
                // Content height is 150 plus both groups' row heights. With 8 owned and 5 unowned
                // heroes: 150 + 660 + 330 = 1140.
                WuJiangList.content.sizeDelta = new Vector2(0, 150 + 330 * (yihuode.childCount / 6) + (yihuode.childCount % 6 > 0 ? 330 : 0) + 330 * (weihuode.childCount / 6) + (weihuode.childCount % 6 > 0 ? 330 : 0));
            }
            // Runs whatever the status, so the markers are refreshed even when the request fails.
            UpdateHeroList();
        });
    }

    void OnUpdate(string pageName, string comePageName)
    {
        if (pageName == this.GetType().ToString())
        {
            // Only arrivals from these three pages trigger a server refresh; returns from other
            // panels keep the current data.
            if (comePageName == "LieZhuan_Panel" || comePageName == "Main_Panel" || comePageName == "Mine_Panel")
            {
                UpdateIhave();
            }
        }
    }

    //上阵
    void onShangZhen(WuJiangButton WJB)
    {
        // A visible lock overlay means a locked slot and a visible empty-slot overlay means an
        // empty slot; both stop here with a tip, so only filled slots go further.
        if (WJB.Logic.activeSelf)
        {
            UIManager.instance.ShowTips("該上陣位置未解鎖", 0, 0, 0);
            return;
        }
        else if (WJB.NoShangzhen.activeSelf)
        {
            UIManager.instance.ShowTips("請在上陣欄選擇上陣的武將", 0, 0, 0);
            return;
        }
        if (isTihuan)
        {
            // The tapped slot's position is found by its hero id in ShangZhenIndex, and that
            // hero's copy is swapped out of ShangZhenList for a fresh copy of the waiting hero.
            int index = Singleton<War_Data>.Instance.ShangZhenIndex.IndexOf(WJB.WuJiangId);
            HeroData oldShangZhenHero = Singleton<War_Data>.Instance.ShangZhenList.Find((a) => { return a.Id == Singleton<War_Data>.Instance.ShangZhenIndex[index]; });
            Singleton<War_Data>.Instance.ShangZhenList.Remove(oldShangZhenHero);
            HeroData tihuanHero = Singleton<War_Data>.Instance.IHaveList.Find((a) => { return a.Id == tihuanWJB.WuJiangId; });
            HeroData NewShangZhenHero = CommonUtil.DeepCopyByReflect(tihuanHero);
            Singleton<War_Data>.Instance.ShangZhenList.Add(NewShangZhenHero);
            Singleton<War_Data>.Instance.ShangZhenIndex[index] = tihuanWJB.WuJiangId;
            WJB_shangzhen[index].Logic.gameObject.SetActive(false);
            WJB_shangzhen[index].NoShangzhen.SetActive(false);
            WJB_shangzhen[index].IconAll.gameObject.SetActive(true);
            WJB_shangzhen[index].Icon.sprite = tihuanWJB.Icon.sprite;
            WJB_shangzhen[index].Camp.sprite = tihuanWJB.Camp.sprite;
            WJB_shangzhen[index].CampIndex = tihuanWJB.CampIndex;
            WJB_shangzhen[index].Name.text = tihuanWJB.Name.text;
            WJB_shangzhen[index].Level.text = tihuanWJB.Level.text;
            WJB_shangzhen[index].WuJiangId = tihuanHero.Id;
            WJB_shangzhen[index].Suipain.text = (NewShangZhenHero.count - 1).ToString() + "/" + GameConfigDataBase.GetConfigData<HeroXiaoHaoConfig>(NewShangZhenHero.level + 1 >= 20 ? 19.ToString() : NewShangZhenHero.level.ToString()).GetValue("carNum" + NewShangZhenHero.quality);

            Dictionary<string, object> updateUserGeneralOnBattle = new Dictionary<string, object>();
            updateUserGeneralOnBattle.Add("generalId", tihuanWJB.WuJiangId);
            updateUserGeneralOnBattle.Add("position", index + 1);
            WujiangService.updateUserGeneralOnBattle(this, updateUserGeneralOnBattle, (obj) =>
            {
                if (CommonUtil.getStatus(obj) == "success")
                {
                    Debug.Log(((LitJson.JsonData)obj).ToJson());
                }
            });

            // Closing the overlay and clearing the flag end replace mode, so list taps work again.
            TiHuan.SetActive(false);
            isTihuan = false;
            UpdateHeroList();
        }
        else
        {
            // Outside replace mode, tapping a filled slot opens WuJiangData_Panel and, once it is
            // shown, passes this slot button through SHANG_XIA_ZHEN.
            UIManager.instance.ShowUIasy("WuJiangData_Panel", (str) => {
                EventCenter.Broadcast<WuJiangButton>(eEventType.SHANG_XIA_ZHEN, WJB);
            }, "BuZhen_Panel");
        }
    }

    void onHaveList(WuJiangButton WJB)
    {
        // List taps are ignored while a replacement is pending; it must be finished on a slot or
        // cancelled through the overlay first.
        if (isTihuan)
        {
            return;
        }
        UIManager.instance.ShowUIasy("WuJiangData_Panel", (str) => {
            EventCenter.Broadcast<WuJiangButton>(eEventType.SHANG_XIA_ZHEN, WJB);
        }, "BuZhen_Panel");
    }
    public override void BeginAni()
    {
    }
    public override void EndAni()
    {

    }

    void onClose()
    {
        // The Back button closes the panel through the base CloseUI with an empty callback.
        CloseUI(str =>
        {
        }, true);
    }
}
