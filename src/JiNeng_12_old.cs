/*
 * Implements a skill that places map buffs on several empty cells, one cell per accepted touch.
 * UseJiNeng parses the cell count, damage and buff life, and marks eligible cells with NoChess
 * markers. Each accepted touch in onJiNengTouch consumes one placement and builds a buff from a
 * '|'-joined parameter string. It then either re-marks the remaining cells and returns to Select,
 * or finishes and tears the skill down. On the AI side, RobotCanUse parses the same values and
 * checks that enough cells are free, and RobotUseJiNeng picks distinct random cells and feeds each
 * to the touch handler.
 */
using DG.Tweening; 
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
 
 public class JiNeng_12_old : JiNeng
{
    private int canCreateIndex;

    private float shanghai;
    private float baojibili;
    private float baoji;
    private int BuffLife;
    private int selectType;
    private GameObject effect;
    private bool isFirst;
    private Chess MoveHow;
    public override void UseJiNeng()
    {
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_Text.text = myJNC.Guide;
        for (int i = 0; i < Singleton<War_Data>.Instance.Map_ButtonList.Count; i++)
        {
            // A cell is eligible when its Id is above 0, it holds no piece and it carries no buff.
            if (Singleton<War_Data>.Instance.Map_ButtonList[i].Id > 0 && !Singleton<War_Data>.Instance.Map_ButtonList[i].HaveChess()&&! Singleton<War_Data>.Instance.Map_ButtonList[i].HaveChess()&&Singleton<War_Data>.Instance.Map_ButtonList[i].BuffList.Count<=0)
            {
                GameObject go = GameObject.Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), transform);
                go.transform.position = Singleton<War_Data>.Instance.Map_ButtonList[i].transform.position;
                NoChessList.Add(go);
            }
        }

        string[] vs = myJNC.Value.Split('|');
        canCreateIndex = int.Parse(vs[0]);
        // The second field has its last character dropped and is read as a percentage of
        // baseAttack; attack 200 with "50%" gives a damage of 100.
        shanghai = float.Parse(vs[1].Substring(0, vs[1].Length - 1));
        BuffLife = int.Parse(vs[2]);
        shanghai = MyWuJiang.baseAttack * (shanghai / 100);
        baoji = MyWuJiang.criticalStrikeRate;
        // Crit rate and crit multiplier are captured when the skill is used and passed on to the
        // buff.
        baojibili = MyWuJiang.criticalHurtRate;
    }
    private bool isRoboting;
    private int RobitIndex;
    public override void RobotUseJiNeng()
    {
        isRoboting = true;
        // Picks distinct random empty cells; RobotCanUse has checked that enough of them exist.
        List<Map_Button> emptyCells = Singleton<War_Data>.Instance.Map_ButtonList.FindAll(a => (a.Id > 0 &&  a.chess== null)&&!(a.BuffList.Count > 0));
        List<int> picked = new List<int>();
        // The first index is added before the loop, so at least one cell is picked even when
        // canCreateIndex is 0 or less. The loop then redraws until it finds an index not yet
        // picked.
        picked.Add(UnityEngine.Random.Range(0, emptyCells.Count));

        while (picked.Count < canCreateIndex)
        {
            int j = UnityEngine.Random.Range(0, emptyCells.Count);
            while (picked.Contains(j))
                j = UnityEngine.Random.Range(0, emptyCells.Count);
            picked.Add(j);
        }
        for (int k = 0; k < picked.Count; k++)
        {
            // Each call decrements canCreateIndex and returns the state to Select while placements
            // remain, so the next picked cell is still accepted.
            onJiNengTouch(emptyCells[picked[k]]);
        }

    }
    public override bool RobotCanUse()
    {
        string[] vs = myJNC.Value.Split('|');
        canCreateIndex = int.Parse(vs[0]);
        shanghai = float.Parse(vs[1].Substring(0, vs[1].Length - 1));
        BuffLife = int.Parse(vs[2]);
        shanghai = MyWuJiang.baseAttack * (shanghai / 100);
        baoji = MyWuJiang.criticalStrikeRate;
        baojibili = MyWuJiang.criticalHurtRate;
        // Counts the same cells RobotUseJiNeng picks from.
        if (Singleton<War_Data>.Instance.Map_ButtonList.FindAll(a => (a.Id > 0 && a.chess == null) && !(a.BuffList.Count > 0)).Count >= canCreateIndex)
        {
            return true;
        }
        else
        {
            // On failure, the current skill object is destroyed here rather than by the caller.
            Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
            Singleton<War_Data>.Instance.WP.NowJineng = null;
            return false;
        }
    }
    List<GameObject> NoChessList = new List<GameObject>();


    void Awake()
    {

        EventCenter.AddListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
        EventCenter.AddListener(eEventType.JINNENG_GIVEUP, onGiveUp);
    }
    void OnDestroy()
    {
        EventCenter.RemoveListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
        EventCenter.RemoveListener(eEventType.JINNENG_GIVEUP, onGiveUp);
    }

    void onGiveUp()
    {
        if (jiNengState != JiNengState.Select)
            return;

        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
        if (isFirst)
            Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
    }
    void onJiNengTouch(Map_Button MB)
    {

        Debug.Log("发动！！！！");
        if (jiNengState == JiNengState.Select)
        {
            if (!MB.HaveChess() && MB.BuffList.Count <= 0)
            {
                if (!isFirst)
                {
                    // isFirst charges anger and cooldown only on the first placement of a
                    // multi-cell use.
                    isFirst = true;
                    Singleton<War_Data>.Instance.Now_Player.ReduceAnger(myJNC.Power);
                    MyWuJiang.AddCd(int.Parse(myJNC.CD));

                }

                canCreateIndex--;
                jiNengState = JiNengState.Launch;
                for (int i = 0; i < NoChessList.Count; i++)
                {
                    Destroy(NoChessList[i]);
                }
                NoChessList.Clear();

                // The buff parameters are joined in the order damage|crit rate|crit
                // multiplier|buff life.
                string s = shanghai + "|" + baoji + "|" + baojibili + "|" + BuffLife;
                Buff b = MapBuffFactory.PKCreateMB(MB, 1, myJNC.Info, s);
                if (b != null)
                {
                    // Once a buff is on the cell, the BuffList check makes that cell ineligible
                    // for later markers and touches.
                    MB.BuffList.Add(b);
                }                
                // With placements left, the state goes back to Select and markers are rebuilt for
                // the cells that are still free; the last placement instead falls through to the
                // teardown.
                if (canCreateIndex > 0)
                {
                    jiNengState = JiNengState.Select;
                    for (int i = 0; i < Singleton<War_Data>.Instance.Map_ButtonList.Count; i++)
                    {

                        if (Singleton<War_Data>.Instance.Map_ButtonList[i].Id > 0 && !Singleton<War_Data>.Instance.Map_ButtonList[i].HaveChess() && !Singleton<War_Data>.Instance.Map_ButtonList[i].HaveChess() && Singleton<War_Data>.Instance.Map_ButtonList[i].BuffList.Count <= 0)
                        {
                            GameObject go = GameObject.Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), transform);
                            go.transform.position = Singleton<War_Data>.Instance.Map_ButtonList[i].transform.position;
                            NoChessList.Add(go);
                        }
                    }
                    return;
                }

                Destroy(effect);
                Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                Singleton<War_Data>.Instance.WP.NowJineng = null;
                Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
                Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
            }
            else
            {
                UIFrameWork.UIManager.instance.ShowTips("請選空白位置釋放技能", 0, 0, 0, true);
            }
        }
    }

    /// <summary>
    /// Returns the point percent of the way from start to end, or start when the two coincide.
    /// </summary>
    Vector3 GetBetweenPoint(Vector3 start, Vector3 end, float percent = 0.5f)
    {
        Vector3 forward = (end - start).normalized;
        float d = Vector3.Distance(start, end);
        return forward * (d * percent) + start;
    }
}
