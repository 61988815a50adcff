using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UIFrameWork;
using Jump.Service;
using Jump.Tool;

/// <summary>
/// A general's details, opened from the line-up screen with SHANG_XIA_ZHEN: name, level, camp and
/// one button that puts the general on the line-up or takes it off (BUZHEN_TIHUAN), and for an owned
/// general one that upgrades it on the server (QIANGHUA_BACK).
/// </summary>
public class WuJiangData_Panel : BaseUI
{
    private Text Name;
    private Text Level;
    private Image Camp;
    private Button ShangXia;
    private Text ShangXiaText;
    private Button QiangHua;
    private WuJiangButton nowWJB;
    private bool isShang;

    void Awake()
    {
        currentUIType.type = UIFormType.PopUp;
        currentUIType.mode = UIFormShowMode.Normal;
        currentUIType.lucenyType = UIFormLucenyType.Lucency;
        Name = UnityHelper.Find(transform, "Name").GetComponent<Text>();
        Level = UnityHelper.Find(transform, "Level").GetComponent<Text>();
        Camp = UnityHelper.Find(transform, "Camp").GetComponent<Image>();
        UnityHelper.Find(transform, "Back").GetComponent<Button>().onClick.AddListener(onClose);
        ShangXia = UnityHelper.Find(transform, "ShangXia").GetComponent<Button>();
        ShangXiaText = ShangXia.transform.GetChild(0).GetComponent<Text>();
        ShangXia.onClick.AddListener(onShangXia);
        QiangHua = UnityHelper.Find(transform, "QiangHua").GetComponent<Button>();
        QiangHua.onClick.AddListener(onQiangHua);
        EventCenter.AddListener<WuJiangButton>(eEventType.SHANG_XIA_ZHEN, OnShangXiaZhen);
    }

    void OnShangXiaZhen(WuJiangButton WJB)
    {
        nowWJB = WJB;
        War_Data war = Singleton<War_Data>.Instance;
        // On the line-up now: the button takes the general off, else it puts it on.
        isShang = !war.ShangZhenIndex.Contains(WJB.WuJiangId);
        Name.text = WJB.Name.text;
        Level.text = WJB.Level.text;
        Camp.sprite = WJB.Camp.sprite;
        ShangXiaText.text = isShang ? "上陣" : "下陣";
        // Only a general the player owns can go on the line-up or be upgraded.
        bool owned = war.IHaveList.Exists(a => a.Id == WJB.WuJiangId);
        ShangXia.gameObject.SetActive(!isShang || owned);
        QiangHua.gameObject.SetActive(owned);
    }

    void onQiangHua()
    {
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("generalId", nowWJB.WuJiangId);
        WujiangService.upgradeUserGeneral(this, param, (obj) =>
        {
            JsonData data = (JsonData)obj;
            if (CommonUtil.getStatus(obj) != "success")
            {
                UIManager.instance.ShowTips(CommonUtil.hasKey(data, "message") ? data["message"].ToString() : "失败");
                return;
            }
            // The reply holds the general's new level and count, as in the general list.
            HeroData hero = Singleton<War_Data>.Instance.IHaveList.Find(a => a.Id == nowWJB.WuJiangId);
            hero.Init(data["data"]);
            Singleton<War_Data>.Instance.ShangZhenList.Find(a => a.Id == hero.Id)?.Init(data["data"]);
            Level.text = "Lv." + hero.level;
            EventCenter.Broadcast<HeroData>(eEventType.QIANGHUA_BACK, hero);
        });
    }

    void onShangXia()
    {
        EventCenter.Broadcast<WuJiangButton, bool>(eEventType.BUZHEN_TIHUAN, nowWJB, isShang);
        onClose();
    }

    void onClose()
    {
        CloseUI(str => { }, true);
    }
}
