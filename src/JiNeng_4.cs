/*
 * Implements a dash-attack skill for the piece MyWuJiang on a grid of Map_Button cells. UseJiNeng,
 * or RobotCanUse on the automated path, scans the four straight lines out from MyWuJiang's cell.
 * It puts the first opponent piece found in each line into MBList. onJiNengTouch accepts a touched
 * cell from that list, charges anger and cooldown, and plays a chained portrait animation. It then
 * dashes MyWuJiang beside the target. Attack applies damage and moves the attacker into the
 * neighbouring cell; a kill makes it chain through AttackAgain to the next opponent further along
 * the same line.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Reacts to the JINNENG_TOUCH and JINNENG_GIVEUP events from EventCenter, and reads its settings
/// (Value, Power, CD, Guide, Name) from myJNC.
/// </summary>
public class JiNeng_4 : JiNeng
{
    /// <summary>
    /// Multiplier parsed from myJNC.Value, with 1.0 meaning 100% of baseAttack; it must be set by
    /// UseJiNeng or RobotCanUse before GetJiNengShangHai runs.
    /// </summary>
    float jinengAttack;        //技能加成攻击
    /// <summary>
    /// Player path: shows the selection overlay and fills MBList with the cells that a later touch
    /// may pick.
    /// </summary>
    public override void UseJiNeng()
    {
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_Text.text = myJNC.Guide;
        // Last sibling draws on top in Unity UI, so the overlay covers the board; the target
        // pieces are raised afterwards so they show above it.
        Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();

        // Drops the last character of Value and divides by 100, so a Value of "150%" gives 1.5;
        // Value must have at least one character or Substring throws.
        jinengAttack = float.Parse(myJNC.Value.Substring(0, myJNC.Value.Length - 1)) / 100;

        //上
        Map_Button FirstMap = MyWuJiang.MB.UP;
        // Walks outward one cell at a time until the board edge (null neighbour). It stops at the
        // first occupied cell: an opponent there is a target, and a friendly piece blocks the
        // line. Cells behind either piece are never reached, so each direction adds at most one
        // cell per call.
        while (FirstMap != null)
        {
            if (FirstMap.HaveChess())
            {
                if (FirstMap.chess.isOpponent())
                {
                    // Raises the target piece above the overlay so the player can see what can be
                    // picked.
                    FirstMap.chess.transform.SetAsLastSibling();
                    MBList.Add(FirstMap);
                    break;
                }
                else
                {
                    break;
                }
            }
            FirstMap = FirstMap.UP;
        }

        //下
        FirstMap = MyWuJiang.MB.Down;
        // Same scan as above, walking through Down neighbours.
        while (FirstMap != null)
        {
            if (FirstMap.HaveChess())
            {
                if (FirstMap.chess.isOpponent())
                {
                    FirstMap.chess.transform.SetAsLastSibling();
                    MBList.Add(FirstMap);
                    break;
                }
                else
                {
                    break;
                }
            }
            FirstMap = FirstMap.Down;
        }

        //左
        FirstMap = MyWuJiang.MB.Left;
        // Same scan, walking through Left neighbours.
        while (FirstMap != null)
        {
            if (FirstMap.HaveChess())
            {
                if (FirstMap.chess.isOpponent())
                {
                    FirstMap.chess.transform.SetAsLastSibling();
                    MBList.Add(FirstMap);
                    break;
                }
                else
                {
                    break;
                }
            }
            FirstMap = FirstMap.Left;
        }

        //右
        FirstMap = MyWuJiang.MB.Right;
        // Same scan, walking through Right neighbours.
        while (FirstMap != null)
        {
            if (FirstMap.HaveChess())
            {
                if (FirstMap.chess.isOpponent())
                {
                    FirstMap.chess.transform.SetAsLastSibling();
                    MBList.Add(FirstMap);
                    break;
                }
                else
                {
                    break;
                }
            }
            FirstMap = FirstMap.Right;
        }
    }

   
    /// <summary>
    /// Automated path; it relies on RobotCanUse having filled MBList, because indexing an empty
    /// list here would throw.
    /// </summary>
    public override void RobotUseJiNeng()
    {
        isRoboting = true;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);
        // Random.Range with int bounds excludes the upper bound, so any index from 0 to Count-1
        // can be picked. The pick goes through the same onJiNengTouch checks as a player touch.
        onJiNengTouch(MBList[UnityEngine.Random.Range(0, MBList.Count)]);
    }


    int RobitIndex;
    bool isRoboting;


    /// <summary>
    /// While the skill is in Launch state, fades the portrait background every frame.
    /// </summary>
    void Update()
    {
        if (jiNengState == JiNengState.Launch)
        {
            // Starts from the 1 set in onJiNengTouch and drops by 1 per second, so it reaches 0
            // after about one second; nothing here clamps it.
            Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor -= 1f * Time.deltaTime;
        }
    }

    /// <summary>
    /// Does the same target scan as UseJiNeng without showing the overlay, and reports whether any
    /// target exists.
    /// </summary>
    public override bool RobotCanUse()
    {
        // Parsed here as well because the automated path never calls UseJiNeng, and
        // GetJiNengShangHai needs the multiplier.
        jinengAttack = float.Parse(myJNC.Value.Substring(0, myJNC.Value.Length - 1)) / 100;

        //上
        Map_Button FirstMap = MyWuJiang.MB.UP;
        while (FirstMap != null)
        {
            if (FirstMap.HaveChess())
            {
                if (FirstMap.chess.isOpponent())
                {
                    FirstMap.chess.transform.SetAsLastSibling();
                    MBList.Add(FirstMap);
                    break;
                }
                else
                {
                    break;
                }
            }
            FirstMap = FirstMap.UP;
        }

        //下
        FirstMap = MyWuJiang.MB.Down;
        while (FirstMap != null)
        {
            if (FirstMap.HaveChess())
            {
                if (FirstMap.chess.isOpponent())
                {
                    FirstMap.chess.transform.SetAsLastSibling();
                    MBList.Add(FirstMap);
                    break;
                }
                else
                {
                    break;
                }
            }
            FirstMap = FirstMap.Down;
        }

        //左
        FirstMap = MyWuJiang.MB.Left;
        while (FirstMap != null)
        {
            if (FirstMap.HaveChess())
            {
                if (FirstMap.chess.isOpponent())
                {
                    FirstMap.chess.transform.SetAsLastSibling();
                    MBList.Add(FirstMap);
                    break;
                }
                else
                {
                    break;
                }
            }
            FirstMap = FirstMap.Left;
        }

        //右
        FirstMap = MyWuJiang.MB.Right;
        while (FirstMap != null)
        {
            if (FirstMap.HaveChess())
            {
                if (FirstMap.chess.isOpponent())
                {
                    FirstMap.chess.transform.SetAsLastSibling();
                    MBList.Add(FirstMap);
                    break;
                }
                else
                {
                    break;
                }
            }
            FirstMap = FirstMap.Right;

        }

        // With no target in any direction, the skill object is destroyed and NowJineng cleared
        // before returning false, so the caller must not use this instance afterwards.
        if (MBList.Count > 0)
        {
            return true;
        }
        else
        {
            Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
            Singleton<War_Data>.Instance.WP.NowJineng = null;
            return false;
        }
    }

    /// <summary>
    /// Returns true on a critical hit, and gives the rounded damage through shanghai.
    /// </summary>
    public override bool GetJiNengShangHai(out int shanghai, Map_Button MB)
    {
        // Example: baseAttack 200, jinengAttack 1.5, finalInjuryFree 0.2 gives 200 × 1.5 × 0.8 =
        // 240. A finalInjuryFree above 1 would make the result negative.
        float shnagHai = MyWuJiang.baseAttack * jinengAttack * (1 - MB.chess.finalInjuryFree);
        // AwayFromZero rounds a midpoint such as 240.5 to 241, not to the even 240.
        shanghai = (int)Math.Round(shnagHai, MidpointRounding.AwayFromZero);

        //计算是否暴击
        float criticalRate = MyWuJiang.criticalStrikeRate - MB.chess.antiStrikeRate;
        criticalRate *= 100;
        // The int Range returns 0 to 99, so 20 of the 100 values pass, giving a 20% chance; a rate
        // at or below 0 never passes, and one of 100 or more always does.
        if (UnityEngine.Random.Range(0, 100) < criticalRate)
        {
            // Scales the unrounded damage, e.g. 240 × 1.5 = 360, and rounds again so the critical
            // result isn't built on an already rounded number.
            shnagHai *= MyWuJiang.criticalHurtRate;
            shanghai = (int)Math.Round(shnagHai, MidpointRounding.AwayFromZero);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Subscribes to the events for as long as this component lives; OnDestroy removes the same
    /// handlers so a destroyed skill no longer receives them.
    /// </summary>
    private void Awake()
    {
        EventCenter.AddListener<Map_Button>(eEventType.JINNENG_TOUCH, this.onJiNengTouch);
        EventCenter.AddListener(eEventType.JINNENG_GIVEUP, this.onGiveUp);
    }

    private void OnDestroy()
    {
        EventCenter.RemoveListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
        EventCenter.RemoveListener(eEventType.JINNENG_GIVEUP, this.onGiveUp);
    }

    /// <summary>
    /// Cancelling: destroys the object held in NowJineng, clears the reference and hides the
    /// overlay.
    /// </summary>
    void onGiveUp()
    {
        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
    }

    private List<GameObject> NoChessList = new List<GameObject>();
    private List<string> doubleJumList = new List<string>();
    /// <summary>
    /// Skill effect attached to MyWuJiang at launch; it is destroyed when the attack chain ends.
    /// </summary>
    GameObject effect;

    /// <summary>
    /// Cells that hold a valid target, filled by the directional scans.
    /// </summary>
    List<Map_Button> MBList = new List<Map_Button>();

    /// <summary>
    /// Handles a touched cell: only the Select state reacts, and only to a cell in MBList. Any
    /// other cell just shows a tip.
    /// </summary>
    void onJiNengTouch(Map_Button MB)
    {
        Debug.Log("发动！！！！");

        if (jiNengState == JiNengState.Select)
        {
            if (MBList.Contains(MB))
            {
                // Switching to Launch here also starts the fade in Update, and stops further
                // touches from launching the skill again.
                jiNengState = JiNengState.Launch;
                // Cost and cooldown are applied as soon as a valid target is accepted, before any
                // animation runs.
                Singleton<War_Data>.Instance.Now_Player.ReduceAnger(myJNC.Power);
                MyWuJiang.AddCd(int.Parse(myJNC.CD));
                Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);
                Singleton<War_Data>.Instance.WP.LiHui.SetAsLastSibling();
                Singleton<War_Data>.Instance.WP.LiHuiImage.sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(MyWuJiang.Icon);
                Singleton<War_Data>.Instance.WP.LiHuiName.text = myJNC.Name;
                Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(true);
                Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor = 1;
                //随机给一个坐标
                Singleton<War_Data>.Instance.WP.LiHuiImage.transform.localPosition = Singleton<War_Data>.Instance.IconPos[UnityEngine.Random.Range(0, Singleton<War_Data>.Instance.IconPos.Length)];
                // The portrait slides from a random IconPos entry to world origin over 0.4s.
                // Alongside it, the name bar starts filling after a 0.3s delay.
                Singleton<War_Data>.Instance.WP.LiHuiImage.transform.DOMove(Vector3.zero, 0.4f).SetEase(Ease.OutQuint);
                // Each step below starts in the OnComplete of the one before. The attack therefore
                // begins only after fill 0.6s, name scale-in 0.3s, and a 0.7s wait plus 0.2s
                // shrink, about 1.8s in all.
                Singleton<War_Data>.Instance.WP.LiHuiNameBG.DOFillAmount(1f, 0.3f).SetDelay(0.3f).OnComplete(delegate() {
                    Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(true);
                    Singleton<War_Data>.Instance.WP.LiHuiName.transform.localScale = new Vector3(2f,2f,2f);
                    Singleton<War_Data>.Instance.WP.LiHuiName.transform.DOScale(1f,0.3f).SetEase(Ease.OutBack).OnComplete(delegate () {
                        GameObject effect1 = UnityEngine.GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNengName"));
                        // The name effect is placed 2 world units below the skill name, and
                        // Destroy(effect1, 1) removes it after one second.
                        effect1.transform.position = new Vector3(Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.x, Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.y - 2, 0);
                        Destroy(effect1,1);
                        // After the portrait shrinks, the name bar, name and portrait scale go
                        // back to their starting values, so the next skill can play the same
                        // animation.
                        Singleton<War_Data>.Instance.WP.LiHui.transform.DOScale(0f, 0.2f).SetDelay(0.7f).OnComplete(delegate () {
                            Singleton<War_Data>.Instance.WP.LiHuiNameBG.fillAmount = 0;
                            Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(false);
                            Singleton<War_Data>.Instance.WP.LiHui.transform.localScale = Vector3.one;
                            Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(false);
                            // Reorders the overlay, then the target, then the attacker; the
                            // attacker ends up last, so it draws above both.
                            Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();
                            MB.chess.transform.transform.SetAsLastSibling();
                            MyWuJiang.transform.transform.SetAsLastSibling();
                            effect = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng4"), MyWuJiang.transform);
                            // Rotated 90° on z and scaled by 100 in MyWuJiang's local space; the
                            // position is then set to the attacker's x and y with z forced to 0.
                            effect.transform.localEulerAngles = new Vector3(0, 0, 90);
                            effect.transform.position = new Vector3(MyWuJiang.transform.position.x, MyWuJiang.transform.position.y, 0);
                            effect.transform.localScale = new Vector3(100, 100, 100);
                            float Time = 0.1f;
                            Debug.Log(MB.transform.position.x + "===" + MyWuJiang.MB.transform.position.x);

                            //判断是同方向还是不同方向
                            if (MB.transform.position.x == MyWuJiang.MB.transform.position.x)
                            {
                                // Targets in MBList come from straight-line scans, so an equal x
                                // is treated as a vertical line. Then y decides above (direction
                                // 0) or below (1), and x decides left (2) or right (3).
                                if (MB.transform.position.y > MyWuJiang.MB.transform.position.y)
                                {
                                    // Dashes in 0.1s to 80 local units below the target piece, on
                                    // the side it came from, then resolves the hit upward.
                                    MyWuJiang.transform.DOLocalMove(MB.chess.transform.localPosition + new Vector3(0, -80, 0), Time).OnComplete(() => {
                                        Attack(MB, 0);
                                    }
                                   );
                                }
                                else
                                {
                                    // Target is below: stops 80 units above it and attacks with
                                    // direction 1.
                                    MyWuJiang.transform.DOLocalMove(MB.chess.transform.localPosition + new Vector3(0, 80, 0), Time).OnComplete(() => {
                                        Attack(MB, 1);
                                    }
                                   );
                                }
                            }
                            else
                            {
                                // Target is to the left: stops 80 units to its right and attacks
                                // with direction 2; otherwise it is to the right and direction 3.
                                if (MB.transform.position.x < MyWuJiang.MB.transform.position.x)
                                {
                                    MyWuJiang.transform.DOLocalMove(MB.chess.transform.localPosition + new Vector3(80, 0, 0), Time).OnComplete(() => {
                                        Attack(MB, 2);
                                    }
                                   );
                                }
                                else
                                {
                                    MyWuJiang.transform.DOLocalMove(MB.chess.transform.localPosition + new Vector3(-80, 0, 0), Time).OnComplete(() => {
                                        Attack(MB, 3);
                                    }
                                   );
                                }
                            }
                        });
                    });
                });
            }
            else
            {
                // Shown when the touched cell is not one of the scanned targets; the state stays
                // Select so another cell can be tried.
                UIFrameWork.UIManager.instance.ShowTips("請選擇需要發動的空白區域");
            }
        }
    }

    /// <summary>
    /// Follow-up dash after a kill. It uses the same per-direction offsets as the first dash, plus
    /// a 0.5s delay so the previous hit can be seen.
    /// </summary>
    void AttackAgain(Map_Button MB, int dic)
    {
        MB.chess.transform.transform.SetAsLastSibling();
        MyWuJiang.transform.transform.SetAsLastSibling();
        // Direction codes match onJiNengTouch: 0 up, 1 down, 2 left, 3 right. Any other value does
        // nothing.
        float Time = 0.1f;
        //判断是同方向还是不同方向
        if (dic == 0)
        {
            MyWuJiang.transform.DOLocalMove(MB.chess.transform.localPosition + new Vector3(0, -80, 0), Time).SetDelay(0.5f).OnComplete(() => {
                Attack(MB, 0);
            }
       );
        }
        else if (dic == 1)
        {
            MyWuJiang.transform.DOLocalMove(MB.chess.transform.localPosition + new Vector3(0, 80, 0), Time).SetDelay(0.5f).OnComplete(() => {
                Attack(MB, 1);
            }
           );
        }
        else if (dic == 2)
        {
            MyWuJiang.transform.DOLocalMove(MB.chess.transform.localPosition + new Vector3(80, 0, 0), Time).SetDelay(0.5f).OnComplete(() => {
                Attack(MB, 2);
            }
           );
        }
        else if (dic == 3)
        {
            MyWuJiang.transform.DOLocalMove(MB.chess.transform.localPosition + new Vector3(-80, 0, 0), Time).SetDelay(0.5f).OnComplete(() => {
                Attack(MB, 3);
            }
           );
        }
    }

    /// <summary>
    /// Resolves one hit and moves the attacker next to the target. After a kill it looks for the
    /// next opponent on the same line; if none, or if the target survives, it ends the skill.
    /// </summary>
    private void Attack(Map_Button MB, int dic)
    {

        MusicManager.instance.playEffect("dian", 0);
        // Hit effect at the target's x and y with z 0, removed after one second.
        GameObject hitEffect = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng19_2"));
        hitEffect.transform.position = new Vector3(MB.chess.transform.position.x, MB.chess.transform.position.y, 0);
        Destroy(hitEffect, 1);

        // 获取伤害
        bool isDie = false;
        int shnagHai = 0;
        bool BJ = GetJiNengShangHai(out shnagHai, MB);
        // Damage is subtracted from baseHp, but death is judged through getHP(), so the check uses
        // whatever that method derives from it.
        MB.chess.baseHp -= shnagHai;
        Singleton<War_Data>.Instance.WP.TextEffect("-" + shnagHai, MB.transform.position, BJ, Color.red);
        // Die(0) runs at once, while the move below happens after its tween, so isDie is captured
        // for use in the callback.
        if (MB.chess.getHP() <= 0)
        {
            MB.chess.Die(0);
            isDie = true;
            Debug.Log("有死亡");
        }
        // Direction 0 came from below, so the attacker settles in the cell just below the target.
        if (dic == 0)
        {
            float Time = 0.1f;
            // This moves to the cell's world position, while the dash used local positions. Board
            // occupancy only changes once the move is finished.
            MyWuJiang.transform.DOMove(MB.Down.transform.position, Time).OnComplete(() => {
                // The old cell is cleared before the new one is filled. If the target was
                // adjacent, the new cell is the starting cell, and this order leaves it occupied.
                MyWuJiang.MB.chess = null;
                MyWuJiang.MB = MB.Down;
                MB.Down.chess = MyWuJiang;
                if (isDie)
                {
                    bool Attackable = false;
                    // Continues past the hit cell in the same direction with the same stop rule as
                    // the initial scan. A friendly piece or the board edge ends the chain, so
                    // several opponents in a row can be hit in turn.
                    Map_Button FirstMap = MB.UP;
                    while (FirstMap != null)
                    {
                        if (FirstMap.HaveChess())
                        {
                            if (FirstMap.chess.isOpponent())
                            {
                                AttackAgain(FirstMap, dic);
                                Attackable = true;
                                break;
                            }
                            else
                            {
                                break;
                            }
                        }
                        FirstMap = FirstMap.UP;
                    }
                    // Nothing left to hit: removes the effect and the skill object, hides the
                    // overlay and starts ShowAni on the shared coroutine host.
                    if (!Attackable)
                    {
                        Destroy(effect);
                        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                        Singleton<War_Data>.Instance.WP.NowJineng = null;
                        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
                        Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
                    }
                }
                else
                {
                    // Target survived, so the chain ends with the same cleanup as above.
                    Destroy(effect);
                    Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                    Singleton<War_Data>.Instance.WP.NowJineng = null;
                    Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
                    Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
                }
            }
           );
        }
        else if (dic == 1)
        {
            float Time = 0.1f;
            // Direction 1: settles in the cell above the target, and a kill makes it keep scanning
            // downward.
            MyWuJiang.transform.DOMove(MB.UP.transform.position, Time).OnComplete(() => {
                MyWuJiang.MB.chess = null;
                MyWuJiang.MB = MB.UP;
                MB.UP.chess = MyWuJiang;
                if (isDie)
                {
                    bool Attackable = false;
                    Map_Button FirstMap = MB.Down;
                    while (FirstMap != null)
                    {
                        if (FirstMap.HaveChess())
                        {
                            if (FirstMap.chess.isOpponent())
                            {
                                AttackAgain(FirstMap, dic);
                                Attackable = true;
                                break;
                            }
                            else
                            {
                                break;
                            }
                        }
                        FirstMap = FirstMap.Down;
                    }
                    if (!Attackable)
                    {
                        Destroy(effect);
                        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                        Singleton<War_Data>.Instance.WP.NowJineng = null;
                        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
                        Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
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
           );
        }
        else if (dic == 2)
        {
            float Time = 0.1f;
            // Direction 2: settles in the cell right of the target, and a kill makes it keep
            // scanning left.
            MyWuJiang.transform.DOMove(MB.Right.transform.position, Time).OnComplete(() => {
                MyWuJiang.MB.chess = null;
                MyWuJiang.MB = MB.Right;
                MB.Right.chess = MyWuJiang;
                if (isDie)
                {
                    bool Attackable = false;
                    Map_Button FirstMap = MB.Left;
                    while (FirstMap != null)
                    {
                        if (FirstMap.HaveChess())
                        {
                            if (FirstMap.chess.isOpponent())
                            {
                                AttackAgain(FirstMap, dic);
                                Attackable = true;
                                break;
                            }
                            else
                            {
                                break;
                            }
                        }
                        FirstMap = FirstMap.Left;
                    }
                    if (!Attackable)
                    {
                        Destroy(effect);
                        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                        Singleton<War_Data>.Instance.WP.NowJineng = null;
                        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
                        Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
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
           );
        }
        else if (dic == 3)
        {
            float Time = 0.1f;
            // Direction 3: settles in the cell left of the target, and a kill makes it keep
            // scanning right.
            MyWuJiang.transform.DOMove(MB.Left.transform.position, Time).OnComplete(() => {
                MyWuJiang.MB.chess = null;
                MyWuJiang.MB = MB.Left;
                MB.Left.chess = MyWuJiang;
                if (isDie)
                {
                    bool Attackable = false;
                    Map_Button FirstMap = MB.Right;
                    while (FirstMap != null)
                    {
                        if (FirstMap.HaveChess())
                        {
                            if (FirstMap.chess.isOpponent())
                            {
                                AttackAgain(FirstMap, dic);
                                Attackable = true;
                                break;
                            }
                            else
                            {
                                break;
                            }
                        }
                        FirstMap = FirstMap.Right;
                    }
                    if (!Attackable)
                    {
                        Destroy(effect);
                        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                        Singleton<War_Data>.Instance.WP.NowJineng = null;
                        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
                        Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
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
           );
        }
    }

    /// <summary>
    /// Returns the point a given fraction of the way from start to end; with start (0,0,0), end
    /// (10,0,0) and the default 0.5 it gives (5,0,0).
    /// </summary>
    private Vector3 GetBetweenPoint(Vector3 start, Vector3 end, float percent = 0.5f)
    {
        var dir = (end - start).normalized;
        float dis = Vector3.Distance(start, end);
        // When start equals end, normalized is the zero vector, so the result is start itself.
        return dir * (dis * percent) + start;
    }
}
