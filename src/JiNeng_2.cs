/*
 * Implements a skill that strikes an adjacent opposing chess piece and tries to knock it back
 * along the line from the user. A human turn starts in UseJiNeng, which raises adjacent foes above
 * the guide overlay and then waits for a JINNENG_TOUCH event. A robot turn calls RobotCanUse to
 * collect targets into MBList and then RobotUseJiNeng to pick one. onJiNengTouch moves the skill
 * from Select to Launch, pays anger and cooldown, and plays a chained portrait animation whose
 * last callback calls Attack. Attack picks a landing cell, computes damage through
 * GetJiNengShangHai, moves or bumps the piece, and on completion tears the skill down and starts
 * WP.ShowAni.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

public class JiNeng_2 : JiNeng
{
    private List<GameObject> NoChessList = new List<GameObject>();
    /// <summary>
    /// Damage multiplier taken from the first segment of myJNC.Value; a segment of 150 plus one
    /// trailing character gives 1.5.
    /// </summary>
    private float jinengAttack;
    /// <summary>
    /// Integer parsed from the second segment of myJNC.Value.
    /// </summary>
    private int tuiGezi;
    /// <summary>
    /// Extra multiplier added to jinengAttack only when the target cannot be pushed, that is when
    /// MB_To is null at damage time.
    /// </summary>
    private float jinengAttackAdd;
    bool isRoboting = false;
    int RobitIndex = 0;
    GameObject effect;
    /// <summary>
    /// Landing cell for the pushed piece; it is assigned only when the cell just beyond the target
    /// exists and is empty.
    /// </summary>
    Map_Button MB_To;
    /// <summary>
    /// Adjacent cells holding opponents, filled by RobotCanUse for RobotUseJiNeng to choose from.
    /// </summary>
    List<Map_Button> MBList = new List<Map_Button>();
    /// <summary>
    /// 技能开始使用，点击武将后，还没有点击目标时
    /// </summary>
    public override void UseJiNeng()
    {
        // Shows the guide overlay with the skill's guide text and moves it to the end of its
        // sibling list so it draws above the board.
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_Text.text = myJNC.Guide;
        Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();
        //武将上方棋子
        if (MyWuJiang.MB.UP != null)
        {
            // Each adjacent opponent piece is moved after the overlay in sibling order so it stays
            // visible and clickable above it, marking the legal targets.
            if (MyWuJiang.MB.UP.HaveChess() && MyWuJiang.MB.UP.chess.isOpponent())
            {
                MyWuJiang.MB.UP.chess.transform.SetAsLastSibling();
            }
        }
        //武将下方棋子
        if (MyWuJiang.MB.Down != null)
        {
            if (MyWuJiang.MB.Down.HaveChess() && MyWuJiang.MB.Down.chess.isOpponent())
            {
                MyWuJiang.MB.Down.chess.transform.SetAsLastSibling();
            }
        }
        //武将左方棋子
        if (MyWuJiang.MB.Left != null)
        {
            if (MyWuJiang.MB.Left.HaveChess() && MyWuJiang.MB.Left.chess.isOpponent())
            {
                MyWuJiang.MB.Left.chess.transform.SetAsLastSibling();
            }
        }
        //武将右方棋子
        if (MyWuJiang.MB.Right != null)
        {
            if (MyWuJiang.MB.Right.HaveChess() && MyWuJiang.MB.Right.chess.isOpponent())
            {
                MyWuJiang.MB.Right.chess.transform.SetAsLastSibling();
            }
        }
        // Each percentage segment drops its final character before parsing and is divided by 100;
        // all three values must be parsed before Attack reads them.
        string[] values = myJNC.Value.Split('|');
        jinengAttack = float.Parse(values[0].Substring(0, values[0].Length - 1)) / 100;
        tuiGezi = int.Parse(values[1] + "");
        jinengAttackAdd = float.Parse(values[2].Substring(0, values[2].Length - 1)) / 100;
    }
    private void Update()
    {
        if (jiNengState == JiNengState.Launch)
        {
            // effectFactor is set to 1 when the skill launches and drops by 1 per second here, so
            // the portrait background effect fades over about one second while the state stays
            // Launch.
            Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor -= 1 * Time.deltaTime;
        }
    }
    public override void RobotUseJiNeng()
    {
        // Precondition: RobotCanUse must have returned true just before, so MBList is not empty;
        // the target is picked at random and sent through the same handler a human tap uses.
        isRoboting = true;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);
        onJiNengTouch(MBList[UnityEngine.Random.Range(0, MBList.Count)]);
    }
    /// <summary>
    /// 添加可以被点击的技能目标
    /// </summary>
    public override bool RobotCanUse()
    {
        // The same parsing as in UseJiNeng, repeated because a robot turn does not call UseJiNeng.
        string[] values = myJNC.Value.Split('|');
        jinengAttack = float.Parse(values[0].Substring(0, values[0].Length - 1)) / 100;
        tuiGezi = int.Parse(values[1] + "");
        jinengAttackAdd = float.Parse(values[2].Substring(0, values[2].Length - 1)) / 100;
        //武将上方棋子
        if (MyWuJiang.MB.UP != null)
        {
            if (MyWuJiang.MB.UP.HaveChess() && MyWuJiang.MB.UP.chess.isOpponent())
            {
                MBList.Add(MyWuJiang.MB.UP);
            }
        }
        //武将下方棋子
        if (MyWuJiang.MB.Down != null)
        {
            if (MyWuJiang.MB.Down.HaveChess() && MyWuJiang.MB.Down.chess.isOpponent())
            {
                MBList.Add(MyWuJiang.MB.Down);
            }
        }
        //武将左方棋子
        if (MyWuJiang.MB.Left != null)
        {
            if (MyWuJiang.MB.Left.HaveChess() && MyWuJiang.MB.Left.chess.isOpponent())
            {
                MBList.Add(MyWuJiang.MB.Left);
            }
        }
        //武将右方棋子
        if (MyWuJiang.MB.Right != null)
        {
            if (MyWuJiang.MB.Right.HaveChess() && MyWuJiang.MB.Right.chess.isOpponent())
            {
                MBList.Add(MyWuJiang.MB.Right);
            }
        }
        // With no adjacent opponent the skill cannot be used, so the current skill object is
        // destroyed and cleared before reporting false.
        if (MBList.Count > 0)
        {
            return true;
        }
        else
        {
            UnityEngine.Object.Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
            Singleton<War_Data>.Instance.WP.NowJineng = null;
            return false;
        }
    }
    /// <summary>
    /// 获取技能伤害
    /// </summary>
    public override bool GetJiNengShangHai(out int shanghai, Map_Button MB)
    {
        // With baseAttack 200, jinengAttack 1.5 and finalInjuryFree 0.2 this gives 240, rounded
        // half away from zero.
        float fShanghai = MyWuJiang.baseAttack * jinengAttack * (1 - MB.chess.finalInjuryFree);
        shanghai = (int)Math.Round(fShanghai, 0, MidpointRounding.AwayFromZero);
        // An unpushable target takes the bonus instead: with jinengAttackAdd 0.5 the same numbers
        // give 200 * 2.0 * 0.8 = 320. Attack sets MB_To before calling this, which is why this
        // check sees the push result.
        if (MB_To == null)
        {
            fShanghai = MyWuJiang.baseAttack * (jinengAttack + jinengAttackAdd) * (1 - MB.chess.finalInjuryFree);
            shanghai = (int)Math.Round(fShanghai, 0, MidpointRounding.AwayFromZero);
        }
        // The rate difference is scaled to a percentage and compared with an integer from 0 to 99;
        // 0.3 minus 0.1 gives 20, so rolls 0 to 19 crit, a 20 percent chance.
        float criticalRate = MyWuJiang.criticalStrikeRate - MB.chess.antiStrikeRate;
        criticalRate *= 100;
        if (UnityEngine.Random.Range(0, 100) < criticalRate)
        {
            // The crit multiplies the already chosen base (pushed or bonus); 320 with
            // criticalHurtRate 1.5 becomes 480. The return value tells the caller whether the
            // number is shown as a crit.
            fShanghai *= MyWuJiang.criticalHurtRate;
            shanghai = (int)Math.Round(fShanghai, 0, MidpointRounding.AwayFromZero);
            return true;
        }
        return false;
    }
    private void Awake()
    {
        // Handlers are registered for the object's lifetime and removed in OnDestroy, so a
        // destroyed skill object stops reacting to taps and give-up events.
        EventCenter.AddListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
        EventCenter.AddListener(eEventType.JINNENG_GIVEUP, onGiveUp);
    }
    private void OnDestroy()
    {
        EventCenter.RemoveListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
        EventCenter.RemoveListener(eEventType.JINNENG_GIVEUP, onGiveUp);
    }
    private void onGiveUp()
    {
        // Cancelling destroys the current skill object, which also unregisters these handlers
        // through OnDestroy, and hides the overlay.
        UnityEngine.Object.Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
    }
    /// <summary>
    /// 技能点棋子后
    /// </summary>
    private void onJiNengTouch(Map_Button MB)
    {
        Debug.Log("发动！！！！");
        // Taps are handled only while selecting; switching to Launch right away makes later taps
        // do nothing while the animation runs.
        if (jiNengState == JiNengState.Select)
        {
            if (MB.HaveChess() && MB.chess.isOpponent()) //攻击敌方的棋子
            {
                // Only the four cells directly next to the skill user qualify; any other tap falls
                // through to the tip below and keeps the Select state.
                if (MB == MyWuJiang.MB.UP || MB == MyWuJiang.MB.Down || MB == MyWuJiang.MB.Left || MB == MyWuJiang.MB.Right)    //在张飞范围内
                {
                    jiNengState = JiNengState.Launch;
                    //扣怒气
                    Singleton<War_Data>.Instance.Now_Player.ReduceAnger(myJNC.Power);
                    //加cd
                    MyWuJiang.AddCd(int.Parse(myJNC.CD));

                    Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();
                    Singleton<War_Data>.Instance.WP.LiHui.SetAsLastSibling();
                    Singleton<War_Data>.Instance.WP.LiHuiImage.sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(MyWuJiang.Icon);
                    Singleton<War_Data>.Instance.WP.LiHuiName.text = myJNC.Name;
                    Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);
                    Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(true);
                    Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor = 1;
                    // The portrait starts at a random entry of IconPos and slides to the origin in
                    // 0.4 seconds with an overshoot.
                    Singleton<War_Data>.Instance.WP.LiHuiImage.transform.localPosition = Singleton<War_Data>.Instance.IconPos[UnityEngine.Random.Range(0, Singleton<War_Data>.Instance.IconPos.Length)];
                    Singleton<War_Data>.Instance.WP.LiHuiImage.transform.DOMove(Vector3.zero, 0.4f).SetEase(Ease.OutBack);
                    // Callback chain: the name bar fills over 0.3 seconds after a 0.3 second
                    // delay, then the name shrinks from scale 2 to 1 in 0.3 seconds, then the
                    // portrait shrinks away after 0.7 seconds, and only then does Attack run.
                    Singleton<War_Data>.Instance.WP.LiHuiNameBG.DOFillAmount(1, 0.3f).SetDelay(0.3f).OnComplete(() =>
                    {
                        Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(true);
                        Singleton<War_Data>.Instance.WP.LiHuiName.transform.localScale = new Vector3(2, 2, 2);
                        Singleton<War_Data>.Instance.WP.LiHuiName.transform.DOScale(1, 0.3f).SetEase(Ease.InQuart).OnComplete(() =>
                        {
                            GameObject JiNengName = UnityEngine.Object.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNengName"));
                            // The name effect is placed 2 units below the skill name and removed
                            // after one second.
                            JiNengName.transform.position = new Vector3(Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.x, Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.y - 2, 0);
                            UnityEngine.Object.Destroy(JiNengName, 1f);
                            Singleton<War_Data>.Instance.WP.LiHui.transform.DOScale(0, 0.2f).SetDelay(0.7f).OnComplete(() =>
                            {
                                // Restores the portrait panel's fill, scale and visibility so the
                                // next launch starts from the same state.
                                Singleton<War_Data>.Instance.WP.LiHuiNameBG.fillAmount = 0;
                                Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(false);
                                Singleton<War_Data>.Instance.WP.LiHui.transform.localScale = Vector3.one;
                                Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(false);
                                Attack(MB);
                            });
                        });
                    });
                    return;
                }
            }
            UIFrameWork.UIManager.instance.ShowTips("請選擇張飛身邊的敵方棋子作為攻擊目標");
        }
    }
    private void Attack(Map_Button MB)
    {
        MusicManager.instance.playEffect("zhangfei");
        MyWuJiang.transform.SetAsLastSibling();
        MB.chess.transform.SetAsLastSibling();
        //在张飞上面
        if (MB == MyWuJiang.MB.UP)
        {
            if (MB.UP != null && !MB.UP.HaveChess())
            {
                if (MB.UP.UP != null && !MB.UP.UP.HaveChess())
                {
                    MB_To = MB.UP.UP;
                }
                else
                {
                    MB_To = MB.UP;
                }
            }
            effect = UnityEngine.Object.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng2"));
            // The effect sits 1.5 units from the user toward the target and is rotated to face
            // that direction.
            effect.transform.position = new Vector3(MyWuJiang.transform.position.x, MyWuJiang.transform.position.y, 0) + new Vector3(0, 1.5f, 0);
            effect.transform.eulerAngles = new Vector3(-80, 0, 0);
        }
        else if (MB == MyWuJiang.MB.Down)
        {
            if (MB.Down != null && !MB.Down.HaveChess())
            {
                if (MB.Down.Down != null && !MB.Down.Down.HaveChess())
                {
                    MB_To = MB.Down.Down;
                }
                else
                {
                    MB_To = MB.Down;
                }
            }
            effect = UnityEngine.Object.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng2"));
            effect.transform.position = new Vector3(MyWuJiang.transform.position.x, MyWuJiang.transform.position.y, 0) + new Vector3(0, -1.5f, 0);
            effect.transform.eulerAngles = new Vector3(80, 0, 0);
        }
        else if (MB == MyWuJiang.MB.Left)
        {
            if (MB.Left != null && !MB.Left.HaveChess())
            {
                if (MB.Left.Left != null && !MB.Left.Left.HaveChess())
                {
                    MB_To = MB.Left.Left;
                }
                else
                {
                    MB_To = MB.Left;
                }
            }
            effect = UnityEngine.Object.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng2"));
            effect.transform.position = new Vector3(MyWuJiang.transform.position.x, MyWuJiang.transform.position.y, 0) + new Vector3(-1.5f, 0, 0);
            effect.transform.eulerAngles = new Vector3(180, 80, 90);
        }
        else if (MB == MyWuJiang.MB.Right)
        {
            if (MB.Right != null && !MB.Right.HaveChess())
            {
                if (MB.Right.Right != null && !MB.Right.Right.HaveChess())
                {
                    MB_To = MB.Right.Right;
                }
                else
                {
                    MB_To = MB.Right;
                }
            }
            effect = UnityEngine.Object.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng2"));
            effect.transform.position = new Vector3(MyWuJiang.transform.position.x, MyWuJiang.transform.position.y, 0) + new Vector3(1.5f, 0, 0);
            effect.transform.eulerAngles = new Vector3(180, -80, 90);
        }
        int shanghai;
        // Damage is computed after MB_To is decided because the unpushed bonus depends on it.
        bool baoJi = GetJiNengShangHai(out shanghai, MB);
        if (MB_To != null)
        {
            // The piece slides to the landing cell in 0.6 seconds; board links are moved only when
            // the slide ends, so during the tween the piece still belongs to its old cell.
            MB.chess.transform.DOMove(MB_To.transform.position, 0.6f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                MB_To.chess = MB.chess;
                MB.chess = null;
                MB_To.chess.MB = MB_To;
                // The death check runs after the move, on the new cell, and sees the HP already
                // reduced by the subtraction below, which runs right away.
                if (MB_To.chess.getHP() <= 0)
                {
                    MB_To.chess.Die(0);
                }
                // Cleanup on both branches removes the effect and the current skill object, hides
                // the overlay and starts WP.ShowAni.
                UnityEngine.Object.Destroy(effect);
                UnityEngine.Object.Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                Singleton<War_Data>.Instance.WP.NowJineng = null;
                Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
                Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
            });
            // HP is reduced at once and the floating damage number is shown at the target's
            // original cell while the move plays.
            MB.chess.baseHp -= shanghai;
            Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.transform.position, baoJi, Color.red);
        }
        else
        {
            // Without a landing cell the piece is bumped 1 unit away from the user over 0.25
            // seconds and yoyos back, 0.5 seconds in total.
            MB.chess.transform.DOBlendableMoveBy(1f * (MB.transform.position - MyWuJiang.MB.transform.position).normalized, 0.25f).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
            {
                if (MB.chess.getHP() <= 0)
                {
                    MB.chess.Die(0);
                }
                UnityEngine.Object.Destroy(effect);
                UnityEngine.Object.Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                Singleton<War_Data>.Instance.WP.NowJineng = null;
                Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
                Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
            });
            MB.chess.baseHp -= shanghai;
            Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.transform.position, baoJi, Color.red);
        }
    }
    private Vector3 GetBetweenPoint(Vector3 start, Vector3 end, float percent = 0.5f)
    {
        // Returns the point at the given fraction of the way from start to end; the default 0.5
        // gives the midpoint.
        Vector3 p = (end - start).normalized;
        float dis = Vector3.Distance(start, end);
        return p * (dis * percent) + start;
    }

}
