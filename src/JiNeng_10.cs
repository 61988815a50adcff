/*
 * Runs a grid-move attack skill in which the hero steps onto an adjacent empty square, or jumps
 * over occupied neighbours, possibly several times in a row, and hits every opponent around each
 * landing square. UseJiNeng marks the first reachable squares, and onJiNengTouch builds the route
 * in SelectList while the state is Select. onSure plays the portrait animation, switches to Launch
 * and replays the route through onJiNengTouch, Jump and Attack, chained by DOTween callbacks. The
 * robot path calls RobotCanUse first to build jinengRC and jinengAttack. RobotUseJiNeng then
 * copies jinengRC's best route into SelectList and calls onSure directly.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// The state moves from Select to SelectOver when no further choice is possible, and to Launch when
/// the chosen route plays out.
/// </summary>
public class JiNeng_10 : JiNeng
{
    //打在第幾個位置
    private int attackIndex = 0;
    /// <summary>
    /// The square that selection is measured from. It starts as the hero's square and
    /// haveDoubleJumpWhenZero moves it to each jump landing, so later taps are checked against the
    /// last landing rather than the hero.
    /// </summary>
    private Map_Button Now_MB;

    /// <summary>
    /// Damage multiplier taken from myJNC.Value; it must be set before GetJiNengShangHai runs, and
    /// UseJiNeng or RobotCanUse sets it.
    /// </summary>
    private float jinengAttack;
    bool isRoboting = false;
    int RobitIndex = 0;
    /// <summary>
    /// Built by RobotCanUse and read by RobotUseJiNeng, so RobotCanUse must run first or
    /// WayDataList is read from null.
    /// </summary>
    RobotChess jinengRC;
    GameObject effect = null;
    bool isJump = false;
    /// <summary>
    /// Guids of the pieces already jumped over in the current selection, so the same piece cannot
    /// be jumped twice. onSure clears it before the route is replayed.
    /// </summary>
    List<string> doubleJumList = new List<string>();
    /// <summary>
    /// Landing squares in the order chosen; during Launch they are replayed from index attackIndex
    /// upward.
    /// </summary>
    List<Map_Button> SelectList = new List<Map_Button>();

    /// <summary>
    /// Markers for squares that can still be chosen. They are parented to this object and destroyed
    /// whenever a choice is made.
    /// </summary>
    List<GameObject> NoChessList = new List<GameObject>();

    /// <summary>
    /// Gray markers for squares already chosen; onSure destroys them before the animation.
    /// </summary>
    List<GameObject> YesChessList = new List<GameObject>();

    /// <summary>
    /// Opens the player selection UI and marks the first reachable squares from the hero's current
    /// square.
    /// </summary>
    public override void UseJiNeng()
    {
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();
        // JiNengBG is moved last first, and this object after it, so the markers under this
        // transform draw above the background.
        this.transform.SetAsLastSibling();
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengSure_Btn.gameObject.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_Text.text = myJNC.Guide;
        Now_MB = MyWuJiang.MB;
        // In each direction, an empty neighbour gets a marker. If the neighbour holds any piece,
        // friend or foe, the square beyond it gets a marker instead, provided it is empty.
        // Example: the hero is at A, an enemy is on A.UP, and A.UP.UP is empty, so only A.UP.UP is
        // marked upward.
        if (MyWuJiang.MB.UP != null)
        {
            if (!(MyWuJiang.MB.UP.HaveChess()))
            {
                GameObject go = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), this.transform);
                go.transform.position = (MyWuJiang.MB.UP.transform.position);
                NoChessList.Add(go);
            }
            else if (MyWuJiang.MB.UP.UP != null)
            {
                if (!(MyWuJiang.MB.UP.UP.HaveChess()))
                {
                    GameObject go = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), this.transform);
                    go.transform.position = (MyWuJiang.MB.UP.UP.transform.position);
                    NoChessList.Add(go);
                }
            }
        }
        if (MyWuJiang.MB.Down != null)
        {
            if (!(MyWuJiang.MB.Down.HaveChess()))
            {
                GameObject go = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), this.transform);
                go.transform.position = (MyWuJiang.MB.Down.transform.position);
                NoChessList.Add(go);
            }
            else if (MyWuJiang.MB.Down.Down != null)
            {
                if (!(MyWuJiang.MB.Down.Down.HaveChess()))
                {
                    GameObject go = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), this.transform);
                    go.transform.position = (MyWuJiang.MB.Down.Down.transform.position);
                    NoChessList.Add(go);
                }
            }
        }
        if (MyWuJiang.MB.Left != null)
        {
            if (!(MyWuJiang.MB.Left.HaveChess()))
            {
                GameObject go = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), this.transform);
                go.transform.position = (MyWuJiang.MB.Left.transform.position);
                NoChessList.Add(go);
            }
            else if (MyWuJiang.MB.Left.Left != null)
            {
                if (!(MyWuJiang.MB.Left.Left.HaveChess()))
                {
                    GameObject go = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), this.transform);
                    go.transform.position = (MyWuJiang.MB.Left.Left.transform.position);
                    NoChessList.Add(go);
                }
            }
        }
        if (MyWuJiang.MB.Right != null)
        {
            if (!(MyWuJiang.MB.Right.HaveChess()))
            {
                GameObject go = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), this.transform);
                go.transform.position = (MyWuJiang.MB.Right.transform.position);
                NoChessList.Add(go);
            }
            else if (MyWuJiang.MB.Right.Right != null)
            {
                if (!(MyWuJiang.MB.Right.Right.HaveChess()))
                {
                    GameObject go = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), this.transform);
                    go.transform.position = (MyWuJiang.MB.Right.Right.transform.position);
                    NoChessList.Add(go);
                }
            }
        }
        // Drops the last character of the value and divides by 100, so a value such as "150%"
        // yields 1.5. A value with nothing numeric before that last character makes float.Parse
        // throw.
        jinengAttack = (float.Parse(myJNC.Value.Substring(0, myJNC.Value.Length - 1)) / 100.0f);
    }
    /// <summary>
    /// While the skill is launching, the portrait background's effectFactor falls by 1 per second
    /// from the 1 that onSure sets, so it runs down over about one second.
    /// </summary>
    private void Update()
    {
        if (jiNengState == JiNengState.Launch)
        {
            Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor -= 1.0f * Time.deltaTime;
        }
    }
    /// <summary>
    /// Robot turn: skips touch selection and feeds the precomputed route straight into onSure.
    /// </summary>
    public override void RobotUseJiNeng()
    {
        Debug.Log("吕布机器人");
        isRoboting = true;

        Now_MB = MyWuJiang.MB;
        jiNengState = JiNengState.Select;
        // Copies the landing squares of the highest ranked way, which RobotCanUse sorted to index
        // 0, into SelectList in order.
        for (int i = 0; i < jinengRC.WayDataList[0].WayList.Count; i++)
        {
            Debug.Log("选" + jinengRC.WayDataList[0].WayList[i].Id);
            SelectList.Add(jinengRC.WayDataList[0].WayList[i]);
        }
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);

        // onSure shows a tip and does nothing if the copied route is empty.
        onSure();
    }
    /// <summary>
    /// Decides whether the robot uses this skill. It computes jinengAttack and jinengRC as side
    /// effects that RobotUseJiNeng relies on.
    /// </summary>
    public override bool RobotCanUse()
    {
        jinengAttack = (float.Parse(myJNC.Value.Substring(0, myJNC.Value.Length - 1)) / 100.0f);
        Now_MB = MyWuJiang.MB;

        jinengRC = new RobotChess(MyWuJiang);
        jinengRC.Begin();

        // Ranks the ways by actionType, then weight, then FindTarget (all descending), and then by
        // thisMoveIndex ascending, so ties go to the earliest move index.
        jinengRC.WayDataList = jinengRC.WayDataList.OrderByDescending(a => a.actionType).ThenByDescending(a => a.weight).ThenByDescending(a => a.FindTarget).ThenBy(a => a.thisMoveIndex).ToList();

        // The skill is used only if at least one way exists and the best one is an attack.
        if (jinengRC.WayDataList.Count > 0)
        {
            if (jinengRC.WayDataList[0].actionType == ActionType.Attack)
            {
                return true;
            }
        }
        // On refusal the current skill object is destroyed and cleared from WP, so no skill stays
        // pending.
        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        return false;
    }

    /// <summary>
    /// Computes the damage to the piece on MB into shanghai and returns whether it was a critical
    /// hit.
    /// </summary>
    public override bool GetJiNengShangHai(out int shanghai, Map_Button MB)
    {
        // Example: baseAttack 100, jinengAttack 1.5 and finalInjuryFree 0.2 give 100 × 1.5 × 0.8 =
        // 120.
        float damage = (MyWuJiang.baseAttack * jinengAttack * (1- MB.chess.finalInjuryFree));
        
        // Rounds half away from zero, so 120.5 becomes 121 rather than 120.
        shanghai = (int)System.Math.Round(damage, 0, System.MidpointRounding.AwayFromZero);
        // The critical chance is the attacker's rate minus the target's resistance, turned into a
        // percentage. Example: 0.3 − 0.1 = 0.2 becomes 20, and Random.Range(0, 100) returns 0–99,
        // so rolls 0–19 crit, a 20% chance. A result of 0 or below never crits, and 100 or above
        // always does.
        float criticalRate = MyWuJiang.criticalStrikeRate - MB.chess.antiStrikeRate;
        criticalRate *= 100;
        if (Random.Range(0, 100) < criticalRate)//暴击
        {
            // The crit multiplies the unrounded damage, so 120 with criticalHurtRate 1.5 gives
            // 180.
            damage *= MyWuJiang.criticalHurtRate;
            shanghai = (int)System.Math.Round(damage, 0, System.MidpointRounding.AwayFromZero);
            return true;
        }
        else
        {
            return false;
        }
    }

    #region event
    /// <summary>
    /// Subscribes to the touch, give-up and confirm events for as long as this component exists;
    /// OnDestroy removes the same handlers so a destroyed skill stops reacting.
    /// </summary>
    private void Awake()
    {
        EventCenter.AddListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
        EventCenter.AddListener(eEventType.JINNENG_GIVEUP, onGiveUp);
        EventCenter.AddListener(eEventType.JINNENG_SURE, onSure);
    }
    private void OnDestroy()
    {
        EventCenter.RemoveListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
        EventCenter.RemoveListener(eEventType.JINNENG_GIVEUP, onGiveUp);
        EventCenter.RemoveListener(eEventType.JINNENG_SURE, onSure);
    }
    #endregion
    /// <summary>
    /// Cancels the skill without spending anger or adding cooldown. The markers are children of
    /// this object's transform, so they go only when this GameObject is destroyed.
    /// </summary>
    private void onGiveUp()
    {
        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
        Singleton<War_Data>.Instance.WP.JiNengSure_Btn.gameObject.SetActive(false);
    }
    /// <summary>
    /// Confirms the chosen route. It plays the portrait sequence and only then starts the route, so
    /// costs and movement happen after the animation.
    /// </summary>
    private void onSure()
    {
        Debug.Log("daf");
        // An empty route means nothing was chosen, and the tip asks the player to pick a path.
        if (SelectList.Count > 0)
        {
            Debug.Log("發動！！！！");
            for (int i = 0; i < NoChessList.Count; i++)
            {
                Destroy(NoChessList[i]);
            }
            NoChessList.Clear();
            for (int i = 0; i < YesChessList.Count; i++)
            {
                Destroy(YesChessList[i]);
            }
            YesChessList.Clear();


            // Brings the portrait panel to the front and fills it with the hero's large portrait
            // and the skill name.
            Singleton<War_Data>.Instance.WP.LiHui.SetAsLastSibling();
            Singleton<War_Data>.Instance.WP.LiHuiImage.sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(MyWuJiang.Icon);
            Singleton<War_Data>.Instance.WP.LiHuiName.text = myJNC.Name;
            Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);
            Singleton<War_Data>.Instance.WP.JiNengSure_Btn.gameObject.SetActive(false);
            Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(true);
            // Resets the background effect that Update runs down once the state becomes Launch.
            Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor = 1;
            // The portrait starts at a random entry of IconPos and eases to the origin over 0.4 s.
            Singleton<War_Data>.Instance.WP.LiHuiImage.transform.localPosition = Singleton<War_Data>.Instance.IconPos[Random.Range(0, Singleton<War_Data>.Instance.IconPos.Length)];
            Singleton<War_Data>.Instance.WP.LiHuiImage.transform.DOMove(Vector3.zero, 0.4f).SetEase(Ease.OutCubic);
            // The nested tweens run in sequence: the name bar fills, the name shrinks from scale 2
            // to 1, an effect shows under it for 1 s, and the panel scales away after 0.7 s.
            Singleton<War_Data>.Instance.WP.LiHuiNameBG.DOFillAmount(1, 0.3f).SetDelay(0.3f).OnComplete(() =>
            {
                Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(true);
                Singleton<War_Data>.Instance.WP.LiHuiName.transform.localScale = new Vector3(2, 2, 2);
                Singleton<War_Data>.Instance.WP.LiHuiName.transform.DOScale(1, 0.3f).SetEase(Ease.InQuart).OnComplete(() =>
                {
                    GameObject effect = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNengName"));
                    effect.transform.position = new Vector3(Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.x, Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.y - 2, 0);
                    Destroy(effect, 1);
                    Singleton<War_Data>.Instance.WP.LiHui.transform.DOScale(0, 0.2f).SetDelay(0.7f).OnComplete(() =>
                    {
                        // Resets the fill, scale and visibility so the next use of the panel
                        // starts from the same state.
                        Singleton<War_Data>.Instance.WP.LiHuiNameBG.fillAmount = 0;
                        Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(false);
                        Singleton<War_Data>.Instance.WP.LiHui.transform.localScale = Vector3.one;
                        Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(false);
                        // Switching to Launch makes onJiNengTouch take its execution branch
                        // instead of treating the call as a selection tap.
                        jiNengState = JiNengState.Launch;
                        // Anger and cooldown are charged only here, once the route is actually
                        // launched.
                        Singleton<War_Data>.Instance.Now_Player.ReduceAnger(myJNC.Power);
                        MyWuJiang.AddCd(int.Parse(myJNC.CD));
                        // The jump record is needed only during selection, so it is cleared before
                        // the route plays.
                        doubleJumList.Clear();
                        // Starts the replay at the first chosen square; Jump feeds the following
                        // ones back in through attackIndex.
                        onJiNengTouch(SelectList[0]);
                    });
                });
            });
        }
        else
        {
            UIFrameWork.UIManager.instance.ShowTips("請選擇出擊路徑");
        }
    }
    /// <summary>
    /// Handles both tap selection (state Select) and route execution (state Launch), depending on
    /// jiNengState.
    /// </summary>
    private void onJiNengTouch(Map_Button MB)
    {
        if (jiNengState == JiNengState.Select)
        {
            // Occupied squares are ignored during selection, because only empty squares can be
            // landed on.
            if (MB.HaveChess() == false)
            {

                // A step to an empty neighbour of Now_MB ends selection, so a step can only be the
                // last entry of a player-built route.
                if (MB == Now_MB.UP || MB == Now_MB.Down || MB == Now_MB.Left || MB == Now_MB.Right)
                {
                    jiNengState = JiNengState.SelectOver;//設置狀態為可發動狀態
                    SelectList.Add(MB);
                    for (int i = 0; i < NoChessList.Count; i++)
                    {
                        Destroy(NoChessList[i]);
                    }
                    NoChessList.Clear();
                    GameObject go = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), this.transform);
                    go.GetComponent<Image>().color = Color.gray;
                    go.transform.position = (MB.transform.position);
                    YesChessList.Add(go);
                }
                else if (Now_MB.UP != null && MB == Now_MB.UP.UP && Now_MB.UP.HaveChess() && !doubleJumList.Contains(Now_MB.UP.chess.guid))
                {
                    // Jump over the piece above Now_MB; it is allowed only if that piece has not
                    // been jumped in this selection. The Down, Left and Right branches below
                    // repeat this with their own direction.
                    for (int i = 0; i < NoChessList.Count; i++)
                    {
                        Destroy(NoChessList[i]);
                    }
                    NoChessList.Clear();
                    GameObject go = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), this.transform);
                    go.GetComponent<Image>().color = Color.gray;
                    go.transform.position = (MB.transform.position);
                    YesChessList.Add(go);
                    SelectList.Add(MB);
                    // Example: the hero at A jumps the enemy on A.UP to A.UP.UP. SelectList
                    // becomes [A.UP.UP], the enemy's guid is recorded, and marking continues from
                    // A.UP.UP.
                    doubleJumList.Add(Now_MB.UP.chess.guid);
                    // haveDoubleJumpWhenZero moves Now_MB to the landing and marks further jumps.
                    // Selection ends only if it finds none; otherwise the player may keep
                    // chaining.
                    if (!haveDoubleJumpWhenZero(MB))
                    {
                        jiNengState = JiNengState.SelectOver;//設置狀態為可發動狀態
                    }
                }
                else if (Now_MB.Down != null && MB == Now_MB.Down.Down && Now_MB.Down.HaveChess() && !doubleJumList.Contains(Now_MB.Down.chess.guid))
                {
                    for (int i = 0; i < NoChessList.Count; i++)
                    {
                        Destroy(NoChessList[i]);
                    }
                    NoChessList.Clear();
                    GameObject go = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), this.transform);
                    go.GetComponent<Image>().color = Color.gray;
                    go.transform.position = (MB.transform.position);
                    YesChessList.Add(go);
                    SelectList.Add(MB);
                    doubleJumList.Add(Now_MB.Down.chess.guid);
                    if (!haveDoubleJumpWhenZero(MB))
                    {
                        jiNengState = JiNengState.SelectOver;//設置狀態為可發動狀態
                    }
                }
                else if (Now_MB.Left != null && MB == Now_MB.Left.Left && Now_MB.Left.HaveChess() && !doubleJumList.Contains(Now_MB.Left.chess.guid))
                {
                    for (int i = 0; i < NoChessList.Count; i++)
                    {
                        Destroy(NoChessList[i]);
                    }
                    NoChessList.Clear();
                    GameObject go = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), this.transform);
                    go.GetComponent<Image>().color = Color.gray;
                    go.transform.position = (MB.transform.position);
                    YesChessList.Add(go);
                    SelectList.Add(MB);
                    doubleJumList.Add(Now_MB.Left.chess.guid);
                    if (!haveDoubleJumpWhenZero(MB))
                    {
                        jiNengState = JiNengState.SelectOver;//設置狀態為可發動狀態
                    }
                }
                else if (Now_MB.Right != null && MB == Now_MB.Right.Right && Now_MB.Right.HaveChess() && !doubleJumList.Contains(Now_MB.Right.chess.guid))
                {
                    for (int i = 0; i < NoChessList.Count; i++)
                    {
                        Destroy(NoChessList[i]);
                    }
                    NoChessList.Clear();
                    GameObject go = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), this.transform);
                    go.GetComponent<Image>().color = Color.gray;
                    go.transform.position = (MB.transform.position);
                    YesChessList.Add(go);
                    SelectList.Add(MB);
                    doubleJumList.Add(Now_MB.Right.chess.guid);
                    if (!haveDoubleJumpWhenZero(MB))
                    {
                        jiNengState = JiNengState.SelectOver;//設置狀態為可發動狀態
                    }
                }
            }
        }
        else
        {
            // In SelectOver no tap is accepted; the player must confirm or give up.
            if (jiNengState == JiNengState.SelectOver)
            {
                UIFrameWork.UIManager.instance.ShowTips("你已經沒有可選的跳躍區域，請發動技能或放棄");
                return;
            }
            // Execution branch: MB is the next route square and is expected to be empty.
            if (MB.HaveChess() == false)
            {
                // A plain step ends the skill after one attack and does not advance attackIndex,
                // which fits a step being the last route entry.
                if (MB == MyWuJiang.MB.UP || MB == MyWuJiang.MB.Down || MB == MyWuJiang.MB.Left || MB == MyWuJiang.MB.Right)
                {
                    MyWuJiang.transform.SetAsLastSibling();
                    MyWuJiang.transform.DOScale(1.5f, 0.25f).SetLoops(2, LoopType.Yoyo);
                    // The board links are updated only after the 0.5 s move finishes: the target
                    // square takes the hero, the old square is emptied, and the hero's MB is
                    // repointed before Attack reads its neighbours.
                    MyWuJiang.transform.DOMove(MB.transform.position, 0.5f).OnComplete(() =>
                    {
                        MB.chess = MyWuJiang;
                        MyWuJiang.MB.chess = null;
                        MyWuJiang.MB = MB;
                        Attack(MyWuJiang.MB);
                        Destroy(effect);
                        // Tears the skill down and hands control back through WP.ShowAni.
                        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                        Singleton<War_Data>.Instance.WP.NowJineng = null;
                        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
                        Singleton<War_Data>.Instance.WP.JiNengSure_Btn.gameObject.SetActive(false);
                        Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
                    });
                }
                else if (MyWuJiang.MB.UP != null && MB == MyWuJiang.MB.UP.UP)
                {
                    // Each jump passes the landing square and the jumped square; Jump uses only
                    // the landing, and the jumped piece is hit by Attack only if it is an opponent
                    // adjacent to the landing.
                    Jump(MyWuJiang.MB.UP.UP, MyWuJiang.MB.UP);
                }
                else if (MyWuJiang.MB.Down != null && MB == MyWuJiang.MB.Down.Down)
                {
                    Jump(MyWuJiang.MB.Down.Down, MyWuJiang.MB.Down);
                }
                else if (MyWuJiang.MB.Left != null && MB == MyWuJiang.MB.Left.Left)
                {
                    Jump(MyWuJiang.MB.Left.Left, MyWuJiang.MB.Left);
                }
                else if (MyWuJiang.MB.Right != null && MB == MyWuJiang.MB.Right.Right)
                {
                    Jump(MyWuJiang.MB.Right.Right, MyWuJiang.MB.Right);
                }
            }
            else
            {
                // If the next route square is occupied when its turn comes, the route stops there
                // and the skill ends without moving.
                Destroy(effect);
                Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                Singleton<War_Data>.Instance.WP.NowJineng = null;
                Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
                Singleton<War_Data>.Instance.WP.JiNengSure_Btn.gameObject.SetActive(false);
                Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
            }
        }
    }
    /// <summary>
    /// Moves the hero to JumpTo, attacks around it, then continues with the next route entry or
    /// finishes.
    /// </summary>
    public void Jump(Map_Button JumpTo, Map_Button BeAttack)
    {
        MyWuJiang.transform.SetAsLastSibling();
        MyWuJiang.transform.DOScale(1.5f, 0.25f).SetLoops(2, LoopType.Yoyo);
        MyWuJiang.transform.DOMove(JumpTo.transform.position, 0.5f).OnComplete(() =>
        {
            // Same board update as the step: the square links change before Attack so the
            // neighbours are read from the new square.
            JumpTo.chess = MyWuJiang;
            MyWuJiang.MB.chess = null;
            MyWuJiang.MB = JumpTo;
            Attack(MyWuJiang.MB);
            // Advances through SelectList. Example: with a three-jump route, the calls after the
            // first, second and third jumps leave attackIndex at 1, 2 and 3, and the third call
            // reaches the teardown.
            attackIndex++;
            if (attackIndex >= SelectList.Count)
            {
                Destroy(effect);
                Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                Singleton<War_Data>.Instance.WP.NowJineng = null;
                Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
                Singleton<War_Data>.Instance.WP.JiNengSure_Btn.gameObject.SetActive(false);
                Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
            }
            else
            {
                // Re-enters the execution branch with the next square; the chain proceeds one
                // tween callback at a time, never within a single frame.
                onJiNengTouch(SelectList[attackIndex]);
            }
        });
    }
    /// <summary>
    /// Hits every opponent on the eight squares around MB, each with its own damage and crit roll.
    /// </summary>
    private void Attack(Map_Button MB)
    {
        MusicManager.instance.playEffect("lvbu");
        GameObject go1 = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng10"));
        go1.transform.position = new Vector3(MB.transform.position.x, MB.transform.position.y, 0);
        Destroy(go1, 1);
        // The diagonal squares are reached only through UP or Down, so with no UP square the two
        // upper diagonals are not hit even if they exist as Left.UP or Right.UP.
        if (MB.UP != null)
        {
            if (MB.UP.HaveChess() && MB.UP.chess.isOpponent())
            {
                GameObject effect = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng19_2"));
                effect.transform.position = new Vector3(MB.UP.chess.transform.position.x, MB.UP.chess.transform.position.y, 0);
                Destroy(effect, 1);
                int shanghai = 0;
                bool Criticalbool = GetJiNengShangHai(out shanghai, MB.UP);
                // Damage is taken from baseHp directly, but death is checked with getHP(), so a
                // piece dies when the value getHP() reports drops to 0 or below.
                MB.UP.chess.baseHp -= shanghai;
                Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.UP.transform.position, Criticalbool, Color.red);
                if (MB.UP.chess.getHP() <= 0)
                {
                    MB.UP.chess.Die();
                }
            }
            // Upper-left diagonal. The other diagonal, Down and side blocks repeat the same hit
            // sequence.
            if (MB.UP.Left != null && MB.UP.Left.HaveChess() && MB.UP.Left.chess.isOpponent())
            {
                GameObject effect = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng19_2"));
                effect.transform.position = new Vector3(MB.UP.Left.chess.transform.position.x, MB.UP.Left.chess.transform.position.y, 0);
                Destroy(effect, 1);
                int shanghai = 0;
                bool Criticalbool = GetJiNengShangHai(out shanghai, MB.UP.Left);
                MB.UP.Left.chess.baseHp -= shanghai;
                Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.UP.Left.transform.position, Criticalbool, Color.red);
                if (MB.UP.Left.chess.getHP() <= 0)
                {
                    MB.UP.Left.chess.Die();
                }
            }
            if (MB.UP.Right != null && MB.UP.Right.HaveChess() && MB.UP.Right.chess.isOpponent())
            {
                GameObject effect = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng19_2"));
                effect.transform.position = new Vector3(MB.UP.Right.chess.transform.position.x, MB.UP.Right.chess.transform.position.y, 0);
                Destroy(effect, 1);
                int shanghai = 0;
                bool Criticalbool = GetJiNengShangHai(out shanghai, MB.UP.Right);
                MB.UP.Right.chess.baseHp -= shanghai;
                Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.UP.Right.transform.position, Criticalbool, Color.red);
                if (MB.UP.Right.chess.getHP() <= 0)
                {
                    MB.UP.Right.chess.Die();
                }
            }
        }
        if (MB.Down != null)
        {
            if (MB.Down.HaveChess() && MB.Down.chess.isOpponent())
            {
                GameObject effect = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng19_2"));
                effect.transform.position = new Vector3(MB.Down.chess.transform.position.x, MB.Down.chess.transform.position.y, 0);
                Destroy(effect, 1);
                int shanghai = 0;
                bool Criticalbool = GetJiNengShangHai(out shanghai, MB.Down);
                MB.Down.chess.baseHp -= shanghai;
                Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.Down.transform.position, Criticalbool, Color.red);
                if (MB.Down.chess.getHP() <= 0)
                {
                    MB.Down.chess.Die();
                }
            }
            if (MB.Down.Left != null && MB.Down.Left.HaveChess() && MB.Down.Left.chess.isOpponent())
            {
                GameObject effect = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng19_2"));
                effect.transform.position = new Vector3(MB.Down.Left.chess.transform.position.x, MB.Down.Left.chess.transform.position.y, 0);
                Destroy(effect, 1);
                int shanghai = 0;
                bool Criticalbool = GetJiNengShangHai(out shanghai, MB.Down.Left);
                MB.Down.Left.chess.baseHp -= shanghai;
                Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.Down.Left.transform.position, Criticalbool, Color.red);
                if (MB.Down.Left.chess.getHP() <= 0)
                {
                    MB.Down.Left.chess.Die();
                }
            }
            if (MB.Down.Right != null && MB.Down.Right.HaveChess() && MB.Down.Right.chess.isOpponent())
            {
                GameObject effect = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng19_2"));
                effect.transform.position = new Vector3(MB.Down.Right.chess.transform.position.x, MB.Down.Right.chess.transform.position.y, 0);
                Destroy(effect, 1);
                int shanghai = 0;
                bool Criticalbool = GetJiNengShangHai(out shanghai, MB.Down.Right);
                MB.Down.Right.chess.baseHp -= shanghai;
                Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.Down.Right.transform.position, Criticalbool, Color.red);
                if (MB.Down.Right.chess.getHP() <= 0)
                {
                    MB.Down.Right.chess.Die();
                }
            }
        }
        // The side squares are checked last and need no further null guard, because they hang
        // directly off MB.
        if (MB.Left != null && MB.Left.HaveChess() && MB.Left.chess.isOpponent())
        {
            GameObject effect = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng19_2"));
            effect.transform.position = new Vector3(MB.Left.chess.transform.position.x, MB.Left.chess.transform.position.y, 0);
            Destroy(effect, 1);
            int shanghai = 0;
            bool Criticalbool = GetJiNengShangHai(out shanghai, MB.Left);
            MB.Left.chess.baseHp -= shanghai;
            Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.Left.transform.position, Criticalbool, Color.red);
            if (MB.Left.chess.getHP() <= 0)
            {
                MB.Left.chess.Die();
            }
        }
        if (MB.Right != null && MB.Right.HaveChess() && MB.Right.chess.isOpponent())
        {
            GameObject effect = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng19_2"));
            effect.transform.position = new Vector3(MB.Right.chess.transform.position.x, MB.Right.chess.transform.position.y, 0);
            Destroy(effect, 1);
            int shanghai = 0;
            bool Criticalbool = GetJiNengShangHai(out shanghai, MB.Right);
            MB.Right.chess.baseHp -= shanghai;
            Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.Right.transform.position, Criticalbool, Color.red);
            if (MB.Right.chess.getHP() <= 0)
            {
                MB.Right.chess.Die();
            }
        }
    }
    /// <summary>
    /// Moves Now_MB to MB and marks each square reachable by a further jump, meaning an occupied
    /// neighbour not yet jumped with an empty square beyond it, then reports whether any exists.
    /// </summary>
    public bool haveDoubleJumpWhenZero(Map_Button MB)
    {
        // This assignment is what lets the next tap be measured from the landing square rather
        // than from the hero.
        Now_MB = MB;
        bool canJump = false;
        // All four directions are checked without early exit, so every valid next jump gets a
        // marker.
        if (MB.UP != null && MB.UP.HaveChess() && MB.UP.UP != null && !MB.UP.UP.HaveChess() && !doubleJumList.Contains(MB.UP.chess.guid))
        {
            canJump = true;
            GameObject go = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), this.transform);
            go.transform.position = (MB.UP.UP.transform.position);
            NoChessList.Add(go);
        }
        if (MB.Down != null && MB.Down.HaveChess() && MB.Down.Down != null && !MB.Down.Down.HaveChess() && !doubleJumList.Contains(MB.Down.chess.guid))
        {
            canJump = true;
            GameObject go = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), this.transform);
            go.transform.position = (MB.Down.Down.transform.position);
            NoChessList.Add(go);
        }
        if (MB.Left != null && MB.Left.HaveChess() && MB.Left.Left != null && !MB.Left.Left.HaveChess() && !doubleJumList.Contains(MB.Left.chess.guid))
        {
            canJump = true;
            GameObject go = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), this.transform);
            go.transform.position = (MB.Left.Left.transform.position);
            NoChessList.Add(go);
        }
        if (MB.Right != null && MB.Right.HaveChess() && MB.Right.Right != null && !MB.Right.Right.HaveChess() && !doubleJumList.Contains(MB.Right.chess.guid))
        {
            canJump = true;
            GameObject go = Instantiate(ResourcesMgr.Get_Prefab("Map/NoChess"), this.transform);
            go.transform.position = (MB.Right.Right.transform.position);
            NoChessList.Add(go);
        }
        // False means the chain is finished, and the caller switches to SelectOver.
        return canJump;
    }
    private Vector3 GetBetweenPoint(Vector3 start, Vector3 end, float percent = 0.5f)
    {
        //获取方向向量
        Vector3 dir = (end - start).normalized;
        //两点的距离
        float distance = Vector3.Distance(start, end);
        //最终的方向以及距离为
        return (dir * (distance * percent) + start);
    }
}
