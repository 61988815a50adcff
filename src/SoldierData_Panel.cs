using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UIFrameWork;

/// <summary>
/// The barracks: one row per soldier of War_Data.ISoldierList (name, attack, hitpoints), with Back.
/// </summary>
public class SoldierData_Panel : BaseUI
{
    private ScrollRect SoldierView;
    private List<GameObject> rows = new List<GameObject>();

    void Awake()
    {
        currentUIType.type = UIFormType.Normal;
        currentUIType.mode = UIFormShowMode.Normal;
        currentUIType.lucenyType = UIFormLucenyType.Lucency;
        SoldierView = UnityHelper.Find(transform, "SoldierView").GetComponent<ScrollRect>();
        UnityHelper.Find(transform, "Back").GetComponent<Button>().onClick.AddListener(() =>
        {
            MusicManager.instance.playEffect("touch");
            CloseUI((str) => { }, true);
        });
    }

    public override void BeginAni()
    {
        for (int i = 0; i < rows.Count; i++)
            Destroy(rows[i]);
        rows.Clear();
        // The hidden template is the first child of the content; one copy per soldier, named by its id.
        Transform content = SoldierView.content;
        List<SoldierData> soldiers = Singleton<War_Data>.Instance.ISoldierList;
        for (int i = 0; i < soldiers.Count; i++)
        {
            GameObject row = Instantiate(content.GetChild(0).gameObject, content);
            row.name = soldiers[i].Id.ToString();
            row.transform.GetChild(0).GetComponent<Text>().text = soldiers[i].name;
            row.transform.GetChild(1).GetComponent<Text>().text = "攻擊 " + soldiers[i].baseAttack;
            row.transform.GetChild(2).GetComponent<Text>().text = "生命 " + soldiers[i].baseHp;
            row.SetActive(true);
            rows.Add(row);
        }
    }
}
