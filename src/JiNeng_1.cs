/*
 * Runs one targeted multi-hit skill. The player path opens the skill overlay and parses the
 * config, then acts on a JINNENG_TOUCH event. The robot path parses the config in RobotCanUse and
 * calls the touch handler with a random opponent. The touch handler moves the state from Select to
 * Launch, spends anger, starts the cooldown and plays a chained portrait tween whose end starts
 * DoAttack. DoAttack repeats one dash-and-return hit per remaining count and may swap board cells
 * with a weakened target. Each finishing branch destroys the effect and the NowJineng object,
 * hides the overlay and starts WP.ShowAni.
 */
using System.Collections.Generic;
using UIFrameWork;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class JiNeng_1 : JiNeng
{
    /// <summary>
    /// Hits still to deliver; DoAttack decrements it once per hit and stops at zero or below.
    /// </summary>
    private int attackIndex;
    /// <summary>
    /// Damage multiplier as a fraction, applied to the attacker's baseAttack.
    /// </summary>
    private float jinengAttack;
    /// <summary>
    /// HP ratio at or below which the last hit swaps the attacker and the target.
    /// </summary>
    private float jiaohuan;
    public override void UseJiNeng()
    {
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_Text.text = myJNC.Guide;
        Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();


        // The overlay was moved last just above, so moving each opponent after it draws the pieces
        // on top of the overlay where they can be tapped.
        var ChessLi = Singleton<War_Data>.Instance.ChessList.FindAll(a => a.isOpponent());
        foreach (var a in ChessLi)
        {
            a.transform.SetAsLastSibling();
        }
        // Value holds three '|' fields. The first is the hit count. The other two drop their final
        // character and are divided by 100, so a field of 120 plus one suffix character gives 1.2.
        string[] data = myJNC.Value.Split('|');
        attackIndex = int.Parse(data[0].ToString());
        jinengAttack = float.Parse(data[1].Substring(0, data[1].Length - 1)) / 100;
        jiaohuan = float.Parse(data[2].Substring(0, data[2].Length - 1)) / 100;
    }

    bool isRoboting = false;
    /// <summary>
    /// Calls onJiNengTouch directly. It only launches while the state is Select, and it relies on
    /// RobotCanUse having parsed the fields first. The int overload of Random.Range excludes the
    /// upper bound, so the index stays inside the list.
    /// </summary>
    public override void RobotUseJiNeng()
    {
        isRoboting = true;
        int RobitIndex = 0;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);
        var ChessLi = Singleton<War_Data>.Instance.ChessList.FindAll(a => a.isOpponent());
        RobitIndex = UnityEngine.Random.Range(0, ChessLi.Count);
        onJiNengTouch(ChessLi[RobitIndex].MB);
    }
    public override bool RobotCanUse()
    {



        // Same parsing as UseJiNeng; the robot path does not run UseJiNeng, so the fields are set
        // here.
        string[] data = myJNC.Value.Split('|');
        attackIndex = int.Parse(data[0].ToString());
        jinengAttack = float.Parse(data[1].Substring(0, data[1].Length - 1)) / 100;
        jiaohuan = float.Parse(data[2].Substring(0, data[2].Length - 1)) / 100;
        return true;
    }
    /// <summary>
    /// While launching, fades the portrait background by one unit per second, starting from the 1
    /// set when the skill launches.
    /// </summary>
    void Update()
    {
        if (jiNengState == JiNengState.Launch)
        {
            Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor -= 1 * Time.deltaTime;
        }
    }
    /// <summary>
    /// Example: baseAttack 100, jinengAttack 1.2 and finalInjuryFree 0.25 give 90. A crit chance of
    /// 0.3 minus an antiStrikeRate of 0.1 becomes 20, and the roll over 0..99 crits on 0..19, so
    /// 20%. A crit multiplies the unrounded 90 by criticalHurtRate, so 1.5 gives 135. The method
    /// returns whether it crit.
    /// </summary>
    public override bool GetJiNengShangHai(out int shanghai, Map_Button MB)
    {
        float shang = MyWuJiang.baseAttack * jinengAttack * (1 - MB.chess.finalInjuryFree);
        // AwayFromZero rounds 2.5 to 3 rather than to the even 2.
        shanghai = (int)Math.Round(shang, 0, MidpointRounding.AwayFromZero);
        float sucsess = MyWuJiang.criticalStrikeRate - MB.chess.antiStrikeRate;

        sucsess *= 100;
        if (UnityEngine.Random.Range(0, 100) < sucsess)
        {
            shang *= MyWuJiang.criticalHurtRate;
            shanghai = (int)Math.Round(shang, 0, MidpointRounding.AwayFromZero);
            return true;
        }
        return false;
    }

    List<GameObject> NoChessList = new List<GameObject>();
    GameObject effect;
    /// <summary>
    /// Every live instance hears each touch; the state check in onJiNengTouch keeps the others
    /// idle, and OnDestroy unsubscribes so a destroyed skill stops reacting.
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
    /// Cancelling destroys the skill object itself, which also unsubscribes it through OnDestroy.
    /// </summary>
    private void onGiveUp()
    {
        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
    }
    private void onJiNengTouch(Map_Button MB)
    {
        Debug.Log("发动！！！！");
        // Only the first valid touch in Select starts the skill; state changes at once, which blocks
        // repeat touches.
        if (jiNengState == JiNengState.Select)
        {
            // Only a cell holding an opponent launches the skill; any other tap shows a tip and
            // leaves the state at Select so the player can pick again.
            if (MB.HaveChess() && MB.chess.isOpponent())
            {
                //技能释放开始
                jiNengState = JiNengState.Launch;

                // If the tutorial overlay is showing, hides its six guide children, makes it
                // transparent and drops its target so it no longer guides the tap.
                if (Singleton<War_Data>.Instance.WP.Newbie.gameObject.activeSelf)
                {
                    Singleton<War_Data>.Instance.WP.Newbie.transform.GetChild(0).gameObject.SetActive(false);
                    Singleton<War_Data>.Instance.WP.Newbie.transform.GetChild(1).gameObject.SetActive(false);
                    Singleton<War_Data>.Instance.WP.Newbie.transform.GetChild(2).gameObject.SetActive(false);
                    Singleton<War_Data>.Instance.WP.Newbie.transform.GetChild(3).gameObject.SetActive(false);
                    Singleton<War_Data>.Instance.WP.Newbie.transform.GetChild(4).gameObject.SetActive(false);
                    Singleton<War_Data>.Instance.WP.Newbie.transform.GetChild(5).gameObject.SetActive(false);
                    Singleton<War_Data>.Instance.WP.Newbie.color = new Color(0, 0, 0, 0);
                    Singleton<War_Data>.Instance.WP.Newbie.TargetItem = null;
                }

                //怒气减少
                Singleton<War_Data>.Instance.Now_Player.ReduceAnger(myJNC.Power);
                //技能进入CD
                MyWuJiang.AddCd(int.Parse(myJNC.CD));
                //关闭其他棋子遮罩
                for (int i = 0; i < NoChessList.Count; i++)
                {
                    Destroy(NoChessList[i]);
                }
                NoChessList.Clear();

                //激活排序
                Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();
                // The order sets the layering: overlay, then the attacker above it, then the
                // portrait on top.
                MyWuJiang.transform.SetAsLastSibling();
                Singleton<War_Data>.Instance.WP.LiHui.SetAsLastSibling();
                Singleton<War_Data>.Instance.WP.LiHuiImage.sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(MyWuJiang.Icon);
                Singleton<War_Data>.Instance.WP.LiHuiName.text = myJNC.Name;
                Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);
                Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(true);
                // Reset to 1 so Update's fade starts from full each launch.
                Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor = 1;

                //UI动效
                Singleton<War_Data>.Instance.WP.LiHuiImage.transform.localPosition = Singleton<War_Data>.Instance.IconPos[UnityEngine.Random.Range(0, Singleton<War_Data>.Instance.IconPos.Length)];
                // The portrait starts at a random IconPos entry and slides to the world origin
                // over 0.4 s.
                Singleton<War_Data>.Instance.WP.LiHuiImage.transform.DOMove(Vector3.zero, 0.4f).SetEase(Ease.OutBack);
                // Timeline: the name bar fills over 0.3 s after a 0.3 s delay. The name then
                // shrinks from scale 2 to 1 over 0.3 s and spawns a 1 s name effect. After 0.7 s
                // more the portrait shrinks over 0.2 s. Its completion resets the fill, scale and
                // visibility for the next launch and begins the attack.
                Singleton<War_Data>.Instance.WP.LiHuiNameBG.DOFillAmount(1, 0.3f).SetDelay(0.3f).OnComplete(delegate ()
                {
                    Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(true);
                    Singleton<War_Data>.Instance.WP.LiHuiName.transform.localScale = new Vector3(2, 2, 2);
                    Singleton<War_Data>.Instance.WP.LiHuiName.transform.DOScale(1, 0.3f).SetEase(Ease.InQuart).OnComplete(
                        delegate ()
                        {
                            GameObject effect2 = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNengName"));
                            effect2.transform.position =  new Vector3(Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.x, Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.y-2, 0);
                            UnityEngine.Object.Destroy(effect2,1);
                            Singleton<War_Data>.Instance.WP.LiHui.transform.DOScale(0, 0.2f).SetDelay(0.7f).OnComplete(()=> {
                                Singleton<War_Data>.Instance.WP.LiHuiNameBG.fillAmount = 0;
                                Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(false);
                                Singleton<War_Data>.Instance.WP.LiHui.transform.localScale = Vector3.one;
                                Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(false);
                                MB.chess.transform.SetAsLastSibling();
                                MyWuJiang.transform.SetAsLastSibling();

                                // Stops 90% of the way from the attacker's cell to the target's,
                                // so a target at (10,0,0) from the origin gives (9,0,0).
                                Vector3 movePoint = GetBetweenPoint(MyWuJiang.MB.transform.position, MB.transform.position, 0.9f);
                                //攻击
                                effect = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectPrefabs/JiNeng/JiNengEffect_1"), MyWuJiang.transform);
                                effect.transform.localPosition = Vector3.zero;
                                // Spins the effect's first child 360 degrees every 0.5 s without
                                // end; it stops only when the effect is destroyed.
                                effect.transform.GetChild(0).DORotate(new Vector3(0, 0, 360), 0.5f, RotateMode.LocalAxisAdd).SetLoops(-1).SetEase(Ease.Linear);
                                Vector3 more = MyWuJiang.MB.transform.position;
                                DoAttack(MB,movePoint, more);
                            });
                        });

                });

            }
            else
            {
                UIManager.instance.ShowTips("請選擇敵方棋子作為攻擊目標", 0, 0, 0, true);
            }
        }
    }

    /// <summary>
    /// Each call is one hit: dash to moto over 0.25 s, shake the target, return to moback, then
    /// apply damage. The count is decremented before the check, so with attackIndex 3 there are
    /// three hits, and a start of 0 still gives one.
    /// </summary>
    private void DoAttack(Map_Button MB, Vector3 moto, Vector3 moback)
    {
        MusicManager.instance.playEffect("xiahouchun", 0);
        attackIndex--;

        MyWuJiang.transform.DOMove(moto, 0.25f).OnComplete(delegate ()
        {
            MB.chess.transform.DOShakePosition(0.2f, 20, 100, 90, false, true);
            MyWuJiang.transform.DOMove(moback, 0.25f).OnComplete(delegate ()
            {
                //计算伤害
                int shanghai;
                bool isBaoji = GetJiNengShangHai(out shanghai, MB);
                // Damage comes off baseHp, while death is checked through getHP().
                MB.chess.baseHp -= shanghai;
                Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.transform.position, isBaoji, Color.red);
                // A kill ends the skill at once, skipping remaining hits and the swap.
                if (MB.chess.getHP() <= 0)
                {
                    MB.chess.Die(0);

                    GameObject.Destroy(effect);
                    GameObject.Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                    Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
                    Singleton<War_Data>.Instance.WP.NowJineng = null;

                    Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
                    return;
                }
                if (attackIndex <= 0)
                {
                    //如果剩余血量比率小于换位值的话
                    if (MB.chess.baseHp / MB.chess.baseHpMax <= jiaohuan)
                    {
                        Debug.Log("换位了");
                        // Both pieces shrink to nothing after 0.2 s; the exchange happens while
                        // they are invisible.
                        MB.chess.transform.DOScale(0, 0.5f).SetDelay(0.2f);
                        MyWuJiang.transform.DOScale(0, 0.5f).SetDelay(0.2f).OnComplete(() =>
                        {
                            //换位
                            Chess tempChess = MB.chess;
                            Map_Button tempMB = MyWuJiang.MB;
                            MB.chess = MyWuJiang;
                            MyWuJiang.transform.position = MB.transform.position;
                            MyWuJiang.MB = MB;
                            tempMB.chess = tempChess;
                            tempChess.MB = tempMB;
                            tempChess.transform.position = tempMB.transform.position;

                            tempChess.transform.DOScale(1, 0.5f);
                            // The skill finishes only when the attacker has grown back to full
                            // size.
                            MyWuJiang.transform.DOScale(1, 0.5f).OnComplete(() =>
                            {
                                GameObject.Destroy(effect);
                                GameObject.Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                                Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
                                Singleton<War_Data>.Instance.WP.NowJineng = null;

                                Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
                            });
                        });

                    }
                    else
                    {
                        GameObject.Destroy(effect);
                        GameObject.Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
                        Singleton<War_Data>.Instance.WP.NowJineng = null;

                        Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());

                    }
                }
                else
                {
                    // More hits remain, so the same target and points are reused for the next hit.
                    DoAttack(MB, moto, moback);
                }
            });


        });

    }

    /// <summary>
    /// Moves percent of the distance along the unit direction from start. This matches a linear
    /// blend for 0..1, and identical points give a zero direction, so start is returned.
    /// </summary>
    Vector3 GetBetweenPoint(Vector3 start, Vector3 end, float percent = 0.5f)
    {
        Vector3 dir = (end - start).normalized;

        float fmag = Vector3.Distance(start, end);
        Vector3 End = dir * (fmag * percent) + start;


        return End;
    }
}
