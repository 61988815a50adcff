/*
 * Implements a skill that hits every opponent piece at once and keeps repeating the volley while
 * it keeps killing. UseJiNeng pays the anger and cooldown costs straight away, with no target
 * selection. It then plays a chain of portrait and name tweens, and at the end of that chain
 * spawns the effect, parses the damage multiplier and starts the Attack coroutine. Attack waits
 * and calls onJiNengTouch, which damages every opponent and either schedules another Attack or
 * tweens the effect away and tears down the skill UI. Update fades the portrait background for as
 * long as jiNengState is Launch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.UI;

public class JiNeng_8 : JiNeng
{
    /// <summary>
    /// Skill multiplier set in UseJiNeng from myJNC.Value with its last character dropped and
    /// divided by 100, so a value such as "150%" gives 1.5.
    /// </summary>
    private float jinengAttack;
    /// <summary>
    /// Set by the robot path; both callers then run the identical UseJiNeng sequence.
    /// </summary>
    private bool isRoboting;
    private int RobitIndex;
    /// <summary>
    /// Effect instance parented to WP. It is created at the end of the intro chain and destroyed
    /// once a volley kills nobody.
    /// </summary>
    private GameObject effect;
    private List<Map_Button> MBList = new List<Map_Button>();
    #region 自己释放

    /// <summary>
    /// Anger and cooldown are spent here, before any animation, and the select-all overlay is
    /// hidden because this skill needs no target.
    /// </summary>
    public override void UseJiNeng()
    {
        War_Data.Instance.WP.JiNengBG.SetActive(true);
        War_Data.Instance.WP.JiNengBG_Text.text = myJNC.Guide;
        War_Data.Instance.Now_Player.ReduceAnger(myJNC.Power);
        MyWuJiang.AddCd(int.Parse(myJNC.CD));
        War_Data.Instance.WP.JiNengBG.transform.SetAsLastSibling();


        jiNengState = JiNengState.Launch;
        //重排节点
        War_Data.Instance.WP.LiHui.SetAsLastSibling();
        //替换立绘图片
        War_Data.Instance.WP.LiHuiImage.sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(MyWuJiang.Icon);
        War_Data.Instance.WP.LiHuiName.text = myJNC.Name;
        War_Data.Instance.WP.JiNengBG_AllSelect.SetActive(false);
        War_Data.Instance.WP.LiHui.gameObject.SetActive(true);
        War_Data.Instance.WP.LiHuiBG.effectFactor = 1;
        // The portrait starts at a random entry of IconPos and springs to the origin over 0.4s.
        War_Data.Instance.WP.LiHuiImage.transform.localPosition = War_Data.Instance.IconPos[Random.Range(0, War_Data.Instance.IconPos.Length)];
        War_Data.Instance.WP.LiHuiImage.transform.DOMove(Vector3.zero, 0.4f).SetEase(Ease.OutBack);
        //字条
        War_Data.Instance.WP.LiHuiNameBG.DOFillAmount(1, 0.3f).SetDelay(0.3f).OnComplete(() =>
        {
            War_Data.Instance.WP.LiHuiName.gameObject.SetActive(true);
            War_Data.Instance.WP.LiHuiName.transform.localScale = new Vector3(2, 2, 2);
            War_Data.Instance.WP.LiHuiName.transform.DOScale(1, 0.3f).SetEase(Ease.InQuart).OnComplete(() =>
            {
                //动特效
                GameObject skillEffect = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNengName"));
                skillEffect.transform.position = new Vector3(War_Data.Instance.WP.LiHuiName.transform.position.x, War_Data.Instance.WP.LiHuiName.transform.position.y - 2, 0);
                GameObject.Destroy(skillEffect, 1f);

                //延迟缩小
                War_Data.Instance.WP.LiHui.transform.DOScale(0, 0.2f).SetDelay(0.7f).OnComplete(() =>
                {
                    // The portrait, name and bar are put back to their starting state so the next
                    // skill's intro begins from scale one and an empty bar.
                    War_Data.Instance.WP.LiHuiNameBG.fillAmount = 0;
                    War_Data.Instance.WP.LiHuiName.gameObject.SetActive(false);
                    War_Data.Instance.WP.LiHui.transform.localScale = Vector3.one;
                    War_Data.Instance.WP.LiHui.gameObject.SetActive(false);/////////////////////////////////////战斗UI部分结束/////////////////////////////////////////////


                    effect = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectPrefabs/JiNeng/JiNengEffect_8"), War_Data.Instance.WP.transform);

                    //遍历所有对方，全部修改为最上层
                    List<Chess> All = War_Data.Instance.ChessList.FindAll(a => a.isOpponent());
                    for (int i = 0; i < All.Count; i++)
                    {
                        All[i].transform.SetAsLastSibling();
                    }

                    jinengAttack = (float.Parse(myJNC.Value.Substring(0, myJNC.Value.Length - 1)) / 100f);

                    // The first volley lands one second after the effect appears.
                    StartCoroutine(Attack(1f));

                });
            });
        });
    }

    /// <summary>
    /// effectFactor falls by 1 per second of frames, so from its starting value of 1 it reaches 0
    /// after about one second.
    /// </summary>
    private void Update()
    {
        if (jiNengState == JiNengState.Launch)
        {
            War_Data.Instance.WP.LiHuiBG.effectFactor -= 1 * Time.deltaTime;
        }
    }
    #endregion

    #region 机器人
    /// <summary>
    /// The robot needs no target choice, so it just flags itself and runs the player path.
    /// </summary>
    public override void RobotUseJiNeng()
    {

        isRoboting = true;

        UseJiNeng();
    }

    /// <summary>
    /// This skill has no precondition, so the robot may cast it at any time.
    /// </summary>
    public override bool RobotCanUse()
    {
        return true;
    }
    #endregion

    /// <summary>
    /// Computes baseAttack * jinengAttack * (1 - finalInjuryFree), rounded away from zero; for
    /// example 200 * 1.5 * 0.8 = 240. The crit chance is (criticalStrikeRate - antiStrikeRate) *
    /// 100 checked against an integer from 0 to 99, so a difference of 0 or less never crits. On a
    /// crit the unrounded value is multiplied again, so 240 * 1.5 gives 360, and the method returns
    /// true.
    /// </summary>
    public override bool GetJiNengShangHai(out int shanghai, Map_Button MB)
    {
        float sunhai = MyWuJiang.baseAttack * jinengAttack * (1-MB.chess.finalInjuryFree);
        shanghai = (int)System.Math.Round(sunhai, 0, System.MidpointRounding.AwayFromZero);

        float bl = MyWuJiang.criticalStrikeRate - MB.chess.antiStrikeRate;
        bl *= 100;
        if (Random.Range(0, 100) < bl)
        {
            //暴击
            sunhai *= MyWuJiang.criticalHurtRate;
            shanghai = (int)System.Math.Round(sunhai, 0, System.MidpointRounding.AwayFromZero);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Subscribes to the tap and give-up events; OnDestroy removes the same handlers so the event
    /// centre holds no reference to a destroyed skill.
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

    /// <summary>
    /// Destroys the pending skill marker and hides the background; no cost has been refunded at
    /// this point.
    /// </summary>
    private void onGiveUp()
    {
        //释放位置取消
        GameObject.Destroy(War_Data.Instance.WP.NowJineng.gameObject);
        War_Data.Instance.WP.NowJineng = null;
        War_Data.Instance.WP.JiNengBG.SetActive(false);
    }

    /// <summary>
    /// The sound plays as soon as the coroutine starts, before the delay. The null argument is fine
    /// because onJiNengTouch never reads its parameter.
    /// </summary>
    private IEnumerator Attack(float time)
    {
        MusicManager.instance.playEffect("yuanshao", 0);
        yield return new WaitForSeconds(time);
        onJiNengTouch(null);
    }

    /// <summary>
    /// Also registered for the tap event, so a tap message triggers a full volley as well. The
    /// opponent list is rebuilt on each call, so every volley targets ChessList as it stands at
    /// that moment.
    /// </summary>
    private void onJiNengTouch(Map_Button MB)
    {
        //遍历
        List<Chess> All = War_Data.Instance.ChessList.FindAll(a => a.isOpponent());
        bool die = false;
        for (int i = 0; i < All.Count; i++)
        {
            //重排
            All[i].transform.SetAsLastSibling();
            All[i].transform.DOShakePosition(0.2f, 20, 100, 90, false, true);

            int howshang;
            bool isCricritical = GetJiNengShangHai(out howshang, All[i].MB);
            War_Data.Instance.WP.TextEffect("-" + howshang, All[i].MB.transform.position, isCricritical, Color.red);
            All[i].baseHp -= howshang;

            if (All[i].getHP() <= 0)
            {
                //死了
                All[i].Die();
                die = true;
            }
        }

        // Any kill schedules another volley 1.5s later, so the chain ends only when a volley kills
        // nobody. An empty opponent list ends it straight away.
        if (die)
        {
            StartCoroutine(Attack(1.5f));
        }
        else
        {
            //移动
            effect.transform.DOMove(Vector3.zero, 1.0f).OnComplete(() =>
            {
                GameObject.Destroy(effect);
                War_Data.Instance.WP.JiNengBG.SetActive(false);
                GameObject.Destroy(War_Data.Instance.WP.NowJineng.gameObject);
                War_Data.Instance.WP.NowJineng = null;//释放位置取消
                War_Data.Instance.WP.StartCoroutine(War_Data.Instance.WP.ShowAni());
            });
        }
    }

    /// <summary>
    /// Returns the point at the given fraction along the segment; for start (0,0,0) and end (4,0,0)
    /// the default 0.5 gives (2,0,0). When start equals end the direction normalises to zero, so
    /// the result is start.
    /// </summary>
    Vector3 GetBetweenPoint(Vector3 start, Vector3 end, float percent = 0.5f)
    {
        Vector3 direction = (end - start).normalized;
        float distance = Vector3.Distance(start, end);
        return direction * (distance * percent) + start;
    }
}
