/*
 * Lets the caster pick opponent pieces near it, one pick per strike, then fires projectiles at
 * them one after another. UseJiNeng (or RobotCanUse for robots) parses myJNC.Value and fills
 * chessList. JINNENG_TOUCH events reach onJiNengTouch, which acts only in Select state, stacks a
 * mark per pick and switches to Launch when the picks run out. After the portrait tween chain,
 * DoAttack walks AttackchessList recursively from each hit's OnComplete. GetJiNengShangHai lowers
 * the amount for repeated hits on the same piece, and onGiveUp cancels during selection.
 */
using DG.Tweening;
using System.Collections.Generic;
using UIFrameWork;
using UnityEngine;

public class JiNeng_23 : JiNeng
{
    /// <summary>
    /// Valid targets; a piece is added once even when several searched blocks contain it.
    /// </summary>
    List<Chess> chessList = new List<Chess>();
    /// <summary>
    /// Picks in touch order, one entry per pick, so a piece can appear more than once.
    /// </summary>
    List<Chess> AttackchessList = new List<Chess>();
    /// <summary>
    /// Remaining picks during selection, then remaining strikes during DoAttack; it is reset to
    /// canAttackIndexMax between the two phases.
    /// </summary>
    int canAttackIndex;
    int canAttackIndexMax;

    List<GameObject> jianList = new List<GameObject>();
    /// <summary>
    /// Guid of each piece already hit, counted in GetJiNengShangHai to lower later hits on the same
    /// piece.
    /// </summary>
    List<string> shuajianList = new List<string>();

    float shuaijian;
    float shanghai;
    float baojibili;
    float baoji;


    int selectType;

    bool isRoboting;
    int RobitIndex;

    GameObject effect;

    bool isFirst;
    Chess MoveHow;

    public override void UseJiNeng()
    {
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_Text.text = myJNC.Guide;
        Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();

        // Searches the 3x3 block around each diagonal neighbour of the caster. On a square grid
        // the four blocks together cover the 5x5 area centred on the caster, and a null diagonal
        // skips its block.
        Map_Button point = MyWuJiang.MB;
        FindChess(point.LeftUP);
        FindChess(point.LeftDown);
        FindChess(point.RightUP);
        FindChess(point.RightDown);

        for (int i = 0; i < chessList.Count; i++)
        {
            chessList[i].transform.SetAsLastSibling();
        }
        // Three pipe fields: a pick count and two numbers whose last character is dropped before
        // parsing, so "3|80%|20%" gives 3 picks, shanghai 0.8 and shuaijian 0.2.
        string[] values = myJNC.Value.Split(new char[] { '|' });
        canAttackIndex = int.Parse(values[0]);
        canAttackIndexMax = canAttackIndex;
        shanghai = float.Parse(values[1].Substring(0, values[1].Length - 1));
        shanghai = shanghai / 100;
        shuaijian = float.Parse(values[2].Substring(0, values[2].Length - 1));
        shuaijian = shuaijian / 100;
        baoji = MyWuJiang.criticalStrikeRate;
        baojibili = MyWuJiang.criticalHurtRate;
    }

    public override void RobotUseJiNeng()
    {
        isRoboting = true;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);
        // Relies on RobotCanUse having run first, because it parses canAttackIndexMax and fills
        // chessList; targets are drawn at random, so the same piece can be picked more than once.
        for (int i = 0; i < canAttackIndexMax; i++)
        {
            onJiNengTouch(chessList[Random.Range(0, chessList.Count)].MB);
        }
    }
    /// <summary>
    /// Repeats the parsing and target search of UseJiNeng, so a robot can decide without opening
    /// the selection UI.
    /// </summary>
    public override bool RobotCanUse()
    {
        string[] values = myJNC.Value.Split(new char[] { '|' });
        canAttackIndex = int.Parse(values[0]);
        canAttackIndexMax = canAttackIndex;
        shanghai = float.Parse(values[1].Substring(0, values[1].Length - 1));
        shanghai = shanghai / 100;
        shuaijian = float.Parse(values[2].Substring(0, values[2].Length - 1));
        shuaijian = shuaijian / 100;
        baoji = MyWuJiang.criticalStrikeRate;
        baojibili = MyWuJiang.criticalHurtRate;


        Map_Button point = MyWuJiang.MB;
        FindChess(point.LeftUP);
        FindChess(point.LeftDown);
        FindChess(point.RightUP);
        FindChess(point.RightDown);
        if (chessList.Count > 0)
            return true;
        // With no target in range the skill object is removed here, and false tells the caller not
        // to cast.
        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        return false;
    }







    /// <summary>
    /// Adds the opponent pieces on MB and its eight neighbours, skipping missing neighbours, empty
    /// cells and pieces already listed; a null MB adds nothing.
    /// </summary>
    void FindChess(Map_Button MB)
    {
        if (MB == null)
        { return; }
        if (MB.LeftUP != null && MB.LeftUP.HaveChess() && MB.LeftUP.chess.isOpponent() && !chessList.Contains(MB.LeftUP.chess))
        {
            chessList.Add(MB.LeftUP.chess);
        }

        if (MB.UP != null && MB.UP.HaveChess() && MB.UP.chess.isOpponent() && !chessList.Contains(MB.UP.chess))
        {
            chessList.Add(MB.UP.chess);
        }
        if (MB.RightUP != null && MB.RightUP.HaveChess() && MB.RightUP.chess.isOpponent() && !chessList.Contains(MB.RightUP.chess))
        {
            chessList.Add(MB.RightUP.chess);
        }
        if (MB.Left != null && MB.Left.HaveChess() && MB.Left.chess.isOpponent() && !chessList.Contains(MB.Left.chess))
        {
            chessList.Add(MB.Left.chess);
        }
        if (MB != null && MB.HaveChess() && MB.chess.isOpponent() && !chessList.Contains(MB.chess))
        {
            chessList.Add(MB.chess);
        }
        if (MB.Right != null && MB.Right.HaveChess() && MB.Right.chess.isOpponent() && !chessList.Contains(MB.Right.chess))
        {
            chessList.Add(MB.Right.chess);
        }
        if (MB.LeftDown != null && MB.LeftDown.HaveChess() && MB.LeftDown.chess.isOpponent() && !chessList.Contains(MB.LeftDown.chess))
        {
            chessList.Add(MB.LeftDown.chess);
        }
        if (MB.Down != null && MB.Down.HaveChess() && MB.Down.chess.isOpponent() && !chessList.Contains(MB.Down.chess))
        {
            chessList.Add(MB.Down.chess);
        }
        if (MB.RightDown != null && MB.RightDown.HaveChess() && MB.RightDown.chess.isOpponent() && !chessList.Contains(MB.RightDown.chess))
        {
            chessList.Add(MB.RightDown.chess);
        }
    }


    void Awake()
    {
        // Every instance hears every touch, so the handlers check jiNengState before acting.
        EventCenter.AddListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
        EventCenter.AddListener(eEventType.JINNENG_GIVEUP, onGiveUp);
    }

    void OnDestroy()
    {
        // Unsubscribes so that EventCenter no longer calls a destroyed skill.
        EventCenter.RemoveListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
        EventCenter.RemoveListener(eEventType.JINNENG_GIVEUP, onGiveUp);
    }

    /// <summary>
    /// Cancelling works only during selection; once Launch starts, the strikes run to the end.
    /// </summary>
    void onGiveUp()
    {
        if (jiNengState != JiNengState.Select)
            return;
        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
        // Removes the pick marks already placed, since they are children of the target pieces and
        // would outlive the skill object.
        for (int i = 0; i < jianList.Count; i++)
        {
            Destroy(jianList[i]);
        }
        // ShowAni is restarted only when isFirst is set.
        if (isFirst)
            Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
    }

    void onJiNengTouch(Map_Button MB)
    {
        if (jiNengState != JiNengState.Select)
            return;
        // A touch on an empty cell or on a piece outside chessList shows a tip instead of counting
        // as a pick.
        if (MB.HaveChess() && chessList.Contains(MB.chess))
        {
            if (canAttackIndex > 0)
            {
                canAttackIndex -= 1;
                GameObject mark = Instantiate(ResourcesMgr.Get_Prefab("EffectPrefabs/Jian"), MB.chess.transform);
                // Counts earlier picks of this piece to stack its marks: the first goes at y -20,
                // the second at 0, the third and later at 20, so a fourth pick sits on top of the
                // third.
                int index = AttackchessList.FindAll(delegate (Chess a)
                {
                    return a == MB.chess;
                }).Count;
                if (index == 0)
                {
                    mark.transform.localPosition = new Vector3(0, -20, 0);
                }
                else if (index == 1)
                {
                    mark.transform.localPosition = new Vector3(0, 0, 0);
                }
                else
                {
                    mark.transform.localPosition = new Vector3(0, 20, 0);
                }
                jianList.Add(mark);
                AttackchessList.Add(MB.chess);

                // The last pick starts the cast; anger and cooldown are paid only here, so a
                // give-up before this point has paid neither.
                if (canAttackIndex <= 0)
                {
                    Debug.Log("发动！！！！");
                    jiNengState = JiNengState.Launch;
                    Singleton<War_Data>.Instance.Now_Player.ReduceAnger(myJNC.Power);
                    MyWuJiang.AddCd(int.Parse(myJNC.CD));

                    Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();
                    MyWuJiang.transform.SetAsLastSibling();
                    Singleton<War_Data>.Instance.WP.LiHui.SetAsLastSibling();
                    Singleton<War_Data>.Instance.WP.LiHuiImage.sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(MyWuJiang.Icon);
                    Singleton<War_Data>.Instance.WP.LiHuiName.text = myJNC.Name;
                    Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);
                    Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(true);
                    Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor = 1.0f;
                    Singleton<War_Data>.Instance.WP.LiHuiImage.transform.localPosition = Singleton<War_Data>.Instance.IconPos[Random.Range(0, Singleton<War_Data>.Instance.IconPos.Length)];

                    Singleton<War_Data>.Instance.WP.LiHuiImage.transform.DOMove(Vector3.zero, 0.4f).SetEase(Ease.OutBack);
                    Singleton<War_Data>.Instance.WP.LiHuiNameBG.DOFillAmount(1, 0.3f).SetDelay(0.3f).OnComplete(delegate ()
                    {
                        Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(true);
                        Singleton<War_Data>.Instance.WP.LiHuiName.transform.localScale = new Vector3(2, 2, 2);
                        Singleton<War_Data>.Instance.WP.LiHuiName.transform.DOScale(1, 0.3f).SetEase(Ease.InQuart).OnComplete(
                            delegate ()
                            {
                                var nameEffect = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNengName"));
                                nameEffect.transform.position = new Vector3(Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.x, Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.y - 2.0f, 0);
                                GameObject.Destroy(nameEffect, 1.0f);

                                Singleton<War_Data>.Instance.WP.LiHui.transform.DOScale(0, 0.2f).SetDelay(0.7f).OnComplete(delegate ()
                                {
                                    Singleton<War_Data>.Instance.WP.LiHuiNameBG.fillAmount = 0f;
                                    Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(false);
                                    Singleton<War_Data>.Instance.WP.LiHui.transform.localScale = Vector3.one;
                                    Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(false);
                                    // Picks and strikes share canAttackIndex, so it is refilled
                                    // before DoAttack counts it down again; the marks are removed
                                    // as the strikes begin.
                                    canAttackIndex = canAttackIndexMax;
                                    for (int i = 0; i < jianList.Count; i++)
                                    {
                                        Destroy(jianList[i]);
                                    }
                                    DoAttack();
                                });

                            });

                    }

                 );
                }
            }
        }
        else
        {
            UIManager.instance.ShowTips("請選範圍內的敵方棋子", 0f, 0f, 0f);
        }
    }

    /// <summary>
    /// Performs one strike per call and starts the next from the projectile's OnComplete, so hits
    /// land one after another rather than all at once.
    /// </summary>
    void DoAttack()
    {
        if (canAttackIndex > 0)
        {
            // Converts the remaining count into a position in pick order: with 3 strikes, a runs
            // 0, 1, 2.
            int a = canAttackIndexMax - canAttackIndex;
            // Decremented before the async tween, so the next call moves on even though the
            // callback runs later; a is a local copy, so the callback still targets this strike's
            // piece.
            canAttackIndex -= 1;
            // A piece already dead, for example killed by an earlier strike in the same cast, is
            // skipped at once by recursing without a projectile.
            if (AttackchessList[a] != null && !AttackchessList[a].isDie)
            {
                var obj = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng23_1"));
                // Starts at the caster, offset one unit on z, and reaches the target in 0.2 s.
                obj.transform.position = MyWuJiang.transform.position - new Vector3(0, 0, 1f);
                obj.transform.DOMove(AttackchessList[a].transform.position, 0.2f).SetEase(Ease.Linear).OnComplete(delegate ()
                  {
                      Destroy(obj);
                      var hitEffect = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng23_2"));
                      hitEffect.transform.position = AttackchessList[a].transform.position - new Vector3(0, 0, 1);
                      Destroy(hitEffect, 1.0f);
                      // This local shanghai holds the rounded hit value; the field of the same
                      // name stays the fraction read in GetJiNengShangHai.
                      int shanghai = 0;
                      bool isBaoJi = GetJiNengShangHai(out shanghai, AttackchessList[a].MB);
                      AttackchessList[a].baseHp -= shanghai;
                      Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, AttackchessList[a].MB.transform.position, isBaoJi, Color.red);

                      // Die is called here once HP reaches zero, which later strikes on the same
                      // piece check through isDie.
                      if (AttackchessList[a].getHP() <= 0)
                          AttackchessList[a].Die(0);
                      DoAttack();
                  });
            }
            else
            {
                DoAttack();
            }
        }
        else
        {
            // The count has reached zero: the skill object is destroyed, the background hidden and
            // ShowAni started.
            Destroy(effect);
            Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
            Singleton<War_Data>.Instance.WP.NowJineng = null;
            Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
            Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
        }
    }

    /// <summary>
    /// Returns whether the hit is critical and writes the rounded amount to the out parameter.
    /// </summary>
    public bool GetJiNengShangHai(out int shanghai, Map_Button MB)
    {
        // The fraction drops by shuaijian for each earlier hit on the same guid, then the target's
        // finalInjuryFree is taken off: baseAttack 100 with 0.8, 0.2 and 0.1 gives 72, then 54,
        // then 36.
        float myFinalShangHai = MyWuJiang.baseAttack * (this.shanghai - shuaijian * shuajianList.FindAll(delegate (string a)
        {
            return a == MB.chess.guid;
        }).Count) * (1 - MB.chess.finalInjuryFree);
        // Recorded after the calculation, so the first hit on a piece is not reduced.
        shuajianList.Add(MB.chess.guid);

        // Rounds halves away from zero, so 72.5 becomes 73.
        shanghai = (int)(System.Math.Round(myFinalShangHai, 0, System.MidpointRounding.AwayFromZero));
        // The crit chance is the caster's rate minus the target's antiStrikeRate, scaled to
        // percent. For example, 0.25 and 0.05 give 20, and Random.Range(0, 100) returns 0 to 99,
        // so 20 of 100 values crit; a rate of zero or less never crits.
        float baojiRate = MyWuJiang.criticalStrikeRate - MB.chess.antiStrikeRate;
        baojiRate = baojiRate * 100;

        if (Random.Range(0, 100) < baojiRate)
        {
            // The unrounded amount is multiplied by criticalHurtRate and rounded again, so 72 with
            // 1.5 gives 108.
            myFinalShangHai = myFinalShangHai * MyWuJiang.criticalHurtRate;
            shanghai = (int)(System.Math.Round(myFinalShangHai, 0, System.MidpointRounding.AwayFromZero));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the point at percent of the way from start to end; 0.5 gives the midpoint, and equal
    /// points give start.
    /// </summary>
    private Vector3 GetBetweenPoint(Vector3 start, Vector3 end, float percent = 0.5f)
    {
        var dir = (end - start).normalized;
        var distance = Vector3.Distance(start, end);
        return (dir * (distance * percent) + start);
    }

    private void Update()
    {
        // Same portrait background fade as during the intro, one unit per second while in Launch.
        if (jiNengState == JiNengState.Launch)
            Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor -= 1f * Time.deltaTime;
    }
}
