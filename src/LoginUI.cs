using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UIFrameWork;
using Jump.Service;
using LitJson;

/// <summary>
/// Sign-in screen: one button that loads the player from the server and opens the hub.
/// </summary>
public class LoginUI : BaseUI
{
    private Button Login;

    void Awake()
    {
        currentUIType.type = UIFormType.Normal;
        currentUIType.mode = UIFormShowMode.Normal;
        currentUIType.lucenyType = UIFormLucenyType.Lucency;
        Login = UnityHelper.Find(transform, "Login").GetComponent<Button>();
        Login.onClick.AddListener(OnLogin);
    }

    void OnLogin()
    {
        MusicManager.instance.playEffect("touch");
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("type", Global_Data.Instance.loginType);
        LoginService.findUserInfo(this, dict, delegate (object obj)
        {
            JsonData data = (JsonData)obj;
            if (Jump.Tool.CommonUtil.getStatus(obj) != "success")
            {
                // When the reply has no message, the fixed failure text shows.
                UIManager.instance.ShowTips(Jump.Tool.CommonUtil.hasKey(data, "message") ? data["message"].ToString() : "登錄失敗");
                return;
            }
            // The same fields Mine_Panel.OnMineUpdate reads from this reply.
            JsonData baseInfo = data["data"]["baseInfo"];
            JsonData attr = data["data"]["attrInfo"];
            Jump.Tool.CommonUtil.UserCode = baseInfo["code"].ToString();
            Global_Data.Instance.Name = baseInfo["name"].ToString();
            Global_Data.Instance.isModifyName = Jump.Tool.CommonUtil.hasKey(baseInfo, "isModifyName") && baseInfo["isModifyName"].ToString() == "1";
            Global_Data.Instance.Icon = Jump.Tool.CommonUtil.hasKey(baseInfo, "icon") ? baseInfo["icon"].ToString() : "0";
            Global_Data.Instance.myMoney = int.Parse(attr["money"].ToString());
            // tips1 to tips5 fill SilkBagMoney[0] to [4], so that array needs five slots; the silk
            // bag buttons read it by index.
            for (int i = 0; i < 5; i++)
                Global_Data.Instance.SilkBagMoney[i] = int.Parse(attr["tips" + (i + 1)].ToString());
            Global_Data.Instance.generalPositionCount = int.Parse(attr["generalPositionCount"].ToString());
            Global_Data.Instance.generalSkillStoneCount = int.Parse(attr["generalSkillStoneCount"].ToString());
            // Slot order differs from the field numbers: slot 0 takes commander2 and slot 1
            // commander1, while slots 2 and 3 follow their numbers.
            Global_Data.Instance.commander[0] = int.Parse(attr["commander2"].ToString());
            Global_Data.Instance.commander[1] = int.Parse(attr["commander1"].ToString());
            Global_Data.Instance.commander[2] = int.Parse(attr["commander3"].ToString());
            Global_Data.Instance.commander[3] = int.Parse(attr["commander4"].ToString());
            Global_Data.Instance.physical = int.Parse(attr["physical"].ToString());
            Global_Data.Instance.physicalMax = int.Parse(attr["physicalMax"].ToString());
            // The field is multiplied by 1000 before conversion, so 1500 becomes 1500000.
            Global_Data.Instance.physicalUpdateTime = Jump.Tool.CommonUtil.convertLongDateTime(long.Parse(attr["physicalUpdateTime"].ToString()) * 1000);
            Global_Data.Instance.level = int.Parse(attr["level"].ToString());
            Global_Data.Instance.curExp = int.Parse(attr["curExp"].ToString());
            Global_Data.Instance.maxExp = int.Parse(attr["maxExp"].ToString());
            LoadLineUp();
        });
    }

    /// <summary>
    /// The generals and the line-up the server keeps, so the line-up screens start from them;
    /// then the hub.
    /// </summary>
    void LoadLineUp()
    {
        WujiangService.getUserGeneralList(this, null, delegate (object obj)
        {
            if (Jump.Tool.CommonUtil.getStatus(obj) != "success")
            {
                UIManager.instance.ShowTips("登錄失敗");
                return;
            }
            JsonData list = ((JsonData)obj)["data"]["userGeneralList"];
            War_Data war = Singleton<War_Data>.Instance;
            // Cleared first so a second sign-in does not add the generals twice; slots with no
            // general hold 0.
            war.IHaveList.Clear();
            war.ShangZhenList.Clear();
            for (int i = 0; i < war.ShangZhenIndex.Count; i++)
                war.ShangZhenIndex[i] = 0;
            for (int i = 0; i < list.Count; i++)
            {
                HeroData hero = new HeroData();
                hero.Init(list[i]);
                war.IHaveList.Add(hero);
                int position = int.Parse(list[i]["position"].ToString());
                if (position > 0)
                {
                    // Positions count from 1, so position 1 fills ShangZhenIndex[0]; a position of
                    // 0 or less means the general is not in the line-up.
                    war.ShangZhenIndex[position - 1] = hero.Id;
                    // The line-up holds the DeepCopyByReflect result, not the object in IHaveList.
                    war.ShangZhenList.Add(Jump.Tool.CommonUtil.DeepCopyByReflect(hero));
                }
            }
            UIManager.instance.ShowUI("Main_Panel");
            // This follows ShowUI, because Main_Panel hears ON_UPDATE only after its Awake has
            // added the listener.
            EventCenter.Broadcast<string, string>(eEventType.ON_UPDATE, "Main_Panel", "LoginUI");
        });
    }
}
