/*
 * Lets the acting unit place map buffs on empty cells one touch at a time, for a player or the
 * robot. UseJiNeng shows the guide, puts a NoChess marker on every cell with Id above zero, no
 * chess and no buff, and parses the count and buff life from myJNC.Value. Each accepted
 * JINNENG_TOUCH or robot pick in onJiNengTouch charges the cost on the first placement and creates
 * one buff. It then redraws the markers, or, once the count is used up, closes the skill and
 * starts ShowAni. JINNENG_GIVEUP ends the skill early while selecting.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class JiNeng_16_old : JiNeng
{

    /// <summary>
    /// Placements left. It goes down by one per accepted cell, and reaching zero closes the skill.
    /// </summary>
    private int canCreateIndex = 0;
    private int BuffLife = 0;
    private int selectType = 0;

    private bool isRoboting = false;
    private int RobitIndex = 0;
    /// <summary>
    /// Markers are instantiated as children of this component's transform and cleared after each
    /// placement.
    /// </summary>
    private List<GameObject> NoChessList = new List<GameObject>();
    private GameObject effect;
    /// <summary>
    /// True once the first placement has charged anger and cooldown. It decides whether give-up
    /// runs ShowAni.
    /// </summary>
    private bool isFirst = false;
    

    private Chess MoveHow;

    public override void UseJiNeng()
    {
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);

        

        Singleton<War_Data>.Instance.WP.JiNengBG_Text.text = myJNC.Guide;

        for (int i = 0; i < Singleton<War_Data>.Instance.Map_ButtonList.Count; i++)
        {
            if (Singleton<War_Data>.Instance.Map_ButtonList[i].Id > 0 && !Singleton<War_Data>.Instance.Map_ButtonList[i].HaveChess()
                && !Singleton<War_Data>.Instance.Map_ButtonList[i].HaveChess() && Singleton<War_Data>.Instance.Map_ButtonList[i].BuffList.Count <= 0)
            {
                GameObject NoChess = GameObject.Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), transform);
                NoChess.transform.position = Singleton<War_Data>.Instance.Map_ButtonList[i].transform.position;
                NoChessList.Add(NoChess);
            }
        }

        // The order is reversed from JiNeng_15_old: values[1] is the tile count, and values[0] is the life
        // with one trailing character removed, so "3x|2" gives life 3 and count 2.
        string[] values = myJNC.Value.Split('|');
        canCreateIndex = int.Parse(values[1]);
        BuffLife = int.Parse(values[0].Substring(0, values[0].Length - 1));
    }

    public override void RobotUseJiNeng()
    {
        isRoboting = true;
        // Needs the count parsed and enough candidates, as RobotCanUse ensures. The loop below
        // redraws repeats until it holds canCreateIndex distinct indices.
        List<Map_Button> CanTocuhMBList = Singleton<War_Data>.Instance.Map_ButtonList.FindAll(a => a.Id > 0 && a.chess == null && a.BuffList.Count <= 0);

        List<int> index = new List<int>();
        index.Add(Random.Range(0, CanTocuhMBList.Count));
        while (index.Count < canCreateIndex)
        {
            int newTemp = Random.Range(0, CanTocuhMBList.Count);
            while (index.Contains(newTemp))
            {
                newTemp = Random.Range(0, CanTocuhMBList.Count);
            }
            index.Add(newTemp);
        }

        for (int i = 0; i < index.Count; i++)
        {
            // Each pick only takes effect while jiNengState is Select, just like a player touch.
            onJiNengTouch(CanTocuhMBList[index[i]]);
        }
    }

    public override bool RobotCanUse()
    {
        // Parses the same fields as UseJiNeng, so RobotUseJiNeng has a count to work from.
        string[] values = myJNC.Value.Split('|');
        canCreateIndex = int.Parse(values[1]);
        BuffLife = int.Parse(values[0].Substring(0, values[0].Length - 1));

        if (Singleton<War_Data>.Instance.Map_ButtonList.FindAll(a => a.Id > 0 && a.chess == null && a.BuffList.Count <= 0).Count >= canCreateIndex)
        {
            return true;
        }
        // When too few cells qualify, the skill object is removed and NowJineng is cleared before
        // returning false.
        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        return false;
    }

    #region 注冊通知中心
    /// <summary>
    /// The handlers listen from Awake until OnDestroy, and their state checks filter events meant
    /// for other moments.
    /// </summary>
    private void Awake()
    {
        EventCenter.AddListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
        EventCenter.AddListener(eEventType.JINNENG_GIVEUP, onGiveUp);

    }

    private void OnDestroy()
    {
        EventCenter.RemoveListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
        EventCenter.RemoveListener(eEventType.JINNENG_GIVEUP, onGiveUp);

    }
    #endregion

    private void onGiveUp()
    {
        // Ignored after the last placement, because the state then stays Launch.
        if (jiNengState != JiNengState.Select)
            return;

        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
        if (isFirst)
        {
            Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
        }
    }

    /// <summary>
    /// 技能释放
    /// </summary>
    /// <param name="MB"></param>
    private void onJiNengTouch(Map_Button MB)
    {
        Debug.Log("发动！！！！");
        if (jiNengState == JiNengState.Select)
        {
            // Occupied or buffed cells are rejected with a tip, and the count, state and cost are
            // left untouched.
            if (MB.HaveChess() || MB.BuffList.Count > 0)
            {
                UIFrameWork.UIManager.instance.ShowTips("請選空白位置釋放技能", 0f);
                return;
            }
            if (!isFirst)
            {
                isFirst = true;
                Singleton<War_Data>.Instance.Now_Player.ReduceAnger(myJNC.Power);
                MyWuJiang.AddCd(int.Parse(myJNC.CD));
            }

            // Example: with "3x|2" the count 2 becomes 1 and selection continues; the next
            // accepted touch reaches 0 and closes the skill.
            canCreateIndex--;
            jiNengState = JiNengState.Launch;

            for (int i = 0; i < NoChessList.Count; i++)
            {
                Destroy(NoChessList[i]);
            }
            NoChessList.Clear();

            // Added only when the factory returns a buff. The non-empty BuffList then removes the
            // cell from later marker filters.
            Buff buff = MapBuffFactory.PKCreateMB(MB, 3, myJNC.Info, BuffLife.ToString());
            if (buff != null)
            {
                MB.BuffList.Add(buff);
            }

            if (canCreateIndex > 0)
            {
                // Markers are redrawn whether a player or the robot is acting, so robot placements
                // also create and then destroy markers at each step.
                jiNengState = JiNengState.Select;
                
                    for (int i = 0; i < Singleton<War_Data>.Instance.Map_ButtonList.Count; i++)
                    {
                        if (Singleton<War_Data>.Instance.Map_ButtonList[i].Id > 0 && !Singleton<War_Data>.Instance.Map_ButtonList[i].HaveChess()
                            && Singleton<War_Data>.Instance.Map_ButtonList[i].BuffList.Count <= 0)
                        {
                            GameObject NoChess = GameObject.Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), transform);
                            NoChess.transform.position = Singleton<War_Data>.Instance.Map_ButtonList[i].transform.position;
                            NoChessList.Add(NoChess);
                        }
                    }

                


            }
            else
            {
                Destroy(effect);
                Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                Singleton<War_Data>.Instance.WP.NowJineng = null;
                Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
                Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
            }
        }
    }

    /// <summary>
    /// Returns the point that lies the given fraction of the way from start to end. Start (0,0,0),
    /// end (4,0,0) and percent 0.5 give (2,0,0).
    /// </summary>
    private Vector3 GetBetweenPoint(Vector3 start, Vector3 end, float percent = 0.5f)
    {
        Vector3 vec3 = (end - start).normalized;
        float distance = Vector3.Distance(start, end);
        return vec3 * (distance * percent) + start;
    }

}
