/*
 * Implements a duel skill in which two chosen pieces, other than the caster, repeatedly rush at
 * each other, trade damage and, if both survive, swap squares. The player picks them with two taps
 * through onJiNengTouch, while the robot path picks randomly and feeds the same handler. The
 * second valid pick pays the costs, sets the state to Launch and plays the portrait intro, which
 * ends by calling Attack. Attack runs one round per remaining AttackIndex, recursing from its
 * tween callback, and finishes either early on a death or with the square swap. chess1, chess2,
 * AttackIndex and WP.NowJineng are shared across these steps and are torn down in both endings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.UI;

public class JiNeng_9 : JiNeng
{
    /// <summary>
    /// chess1 is the first valid pick and chess2 the second; Attack and the swap read both.
    /// </summary>
    private Chess chess1;
    private Chess chess2;

    /// <summary>
    /// Per-piece effects parented to the duelling pieces so they follow them during the rushes;
    /// both endings destroy them.
    /// </summary>
    private GameObject chess1Eff;
    private GameObject chess2Eff;

    /// <summary>
    /// Rounds left, parsed from myJNC.Value and decremented at the end of each round.
    /// </summary>
    private int AttackIndex;

    private bool isRoboting;
    private int RobitIndex;
    private GameObject effect;


    #region 自己释放
    /// <summary>
    /// Only opens the selection overlay. Costs are paid when the second piece is picked, so giving
    /// up before then spends nothing.
    /// </summary>
    public override void UseJiNeng()
    {
        War_Data.Instance.WP.JiNengBG.SetActive(true);
        War_Data.Instance.WP.JiNengBG_AllSelect.SetActive(true);
        War_Data.Instance.WP.JiNengBG_Text.text = myJNC.Guide;
        War_Data.Instance.WP.JiNengBG.transform.SetAsLastSibling();

        //遍历所有可选角色，全部修改为最上层
        List<Chess> All = War_Data.Instance.ChessList.FindAll(a => a != MyWuJiang);
        for (int i = 0; i < All.Count; i++)
        {
            All[i].transform.SetAsLastSibling();
        }
        // AttackIndex is set here for the player; the robot path sets it in RobotCanUse instead.
        AttackIndex = int.Parse(myJNC.Value);

    }
    #endregion

    #region 机器人
    public override void RobotUseJiNeng()
    {
        isRoboting = true;

        // With at least two opponents, two distinct random indices are drawn; the retry loop ends
        // because Count is at least 2.
        List<Chess> All = War_Data.Instance.ChessList.FindAll(a => a != MyWuJiang && a.isOpponent());
        if (All.Count >= 2)
        {
            int index1 = Random.Range(0, All.Count);
            int index2 = Random.Range(0, All.Count);
            while(index2==index1)
            {
                index2 = Random.Range(0, All.Count);
            }

            War_Data.Instance.WP.JiNengBG.SetActive(true);
            War_Data.Instance.WP.JiNengBG_AllSelect.SetActive(false);
            onJiNengTouch(All[index1].MB);
            onJiNengTouch(All[index2].MB);
        }
        else
        {
            // Otherwise the pair comes from all non-caster pieces and must include an opponent. If
            // index1 is not an opponent, index2 is redrawn until it is a distinct opponent; for
            // example, with [ally, opponent] and index1 = 0, only index2 = 1 is accepted. This
            // relies on RobotCanUse having found at least two pieces and one opponent.
            List<Chess> All2 = War_Data.Instance.ChessList.FindAll(a => a != MyWuJiang);
            int index1 = Random.Range(0, All2.Count);
            int index2 = Random.Range(0, All2.Count);
            if (All2[index1].isOpponent())
            {
                while (index2 == index1)
                {
                    index2 = Random.Range(0, All2.Count);
                }
            }
            else
            {
                while (index2 == index1 || !All2[index2].isOpponent())
                {
                    index2 = Random.Range(0, All2.Count);
                }
            }
            

            War_Data.Instance.WP.JiNengBG.SetActive(true);
            War_Data.Instance.WP.JiNengBG_AllSelect.SetActive(false);
            // The two calls go through the tap handler, so the first sets chess1 and the second
            // launches the duel, provided the state is Select.
            onJiNengTouch(All2[index1].MB);
            onJiNengTouch(All2[index2].MB);
        }

    }

    /// <summary>
    /// Sets AttackIndex, because the robot path never calls UseJiNeng. It needs at least two
    /// non-caster pieces and at least one opponent. On failure it destroys the pending skill marker
    /// as a side effect before returning false.
    /// </summary>
    public override bool RobotCanUse()
    {
        AttackIndex = int.Parse(myJNC.Value);
        List<Chess> All = War_Data.Instance.ChessList.FindAll(a => a != MyWuJiang);
        if (All.Count >= 2)
        {
            List<Chess> ALLOpp = War_Data.Instance.ChessList.FindAll(a => a.isOpponent());
            if (ALLOpp.Count > 0)
                return true;
        }

        GameObject.Destroy(War_Data.Instance.WP.NowJineng.gameObject);
        War_Data.Instance.WP.NowJineng = null;//释放位置取消
        return false;
    }
    #endregion

    /// <summary>
    /// Damage dealt by MB1's piece to MB2's piece is attack * (1 - finalInjuryFree), with no skill
    /// multiplier; for example 100 * 0.9 = 90. The crit roll works as in other skills, so a crit
    /// with rate 1.5 turns 90 into 135, and the method returns true.
    /// </summary>
    public bool GetJiNengShangHai(out int shanghai, Map_Button MB1, Map_Button MB2)
    {
        float sunhai = MB1.chess.baseAttack*(1- MB2.chess.finalInjuryFree);
        shanghai = (int)System.Math.Round(sunhai, 0, System.MidpointRounding.AwayFromZero);

        float bl = MB1.chess.criticalStrikeRate - MB2.chess.antiStrikeRate;
        bl *= 100;
        if (Random.Range(0, 100) < bl)
        {
            //暴击
            sunhai *= MB1.chess.criticalHurtRate;
            shanghai = (int)System.Math.Round(sunhai, 0, System.MidpointRounding.AwayFromZero);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Subscribes to the tap and give-up events; OnDestroy unsubscribes the same handlers.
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

    private void onGiveUp()
    {
        //释放位置取消
        GameObject.Destroy(War_Data.Instance.WP.NowJineng.gameObject);
        War_Data.Instance.WP.NowJineng = null;
        War_Data.Instance.WP.JiNengBG.SetActive(false);
    }

    private void onJiNengTouch(Map_Button MB)
    {

        // A tap only counts on an occupied square that isn't the caster. The first valid tap picks
        // chess1, and a different second piece picks chess2. Tapping chess1 again does nothing, and
        // once the duel has launched no tap counts.
        if (jiNengState == JiNengState.Select && MB.HaveChess() && MB.chess != MyWuJiang)
        {
            if (chess1 == null)
            {
                // chess1 moves to the front of its sibling order, drawing beneath its siblings
                // until the launch raises it again.
                chess1 = MB.chess;chess1.transform.SetAsFirstSibling();
                //选中第二个人
                War_Data.Instance.WP.JiNengBG_Text.text = myJNC.Guide;
            }
            else if (chess1 != MB.chess)
            {
                chess2 = MB.chess;

                //开始互毆
                Debug.Log("開始互毆！！！");
                // Switching to Launch here makes every later tap fail the Select check and starts
                // the background fade in Update.
                jiNengState = JiNengState.Launch;
                // Anger and cooldown are paid only at this point, once both pieces are chosen.
                War_Data.Instance.Now_Player.ReduceAnger(myJNC.Power);
                MyWuJiang.AddCd(int.Parse(myJNC.CD));
                War_Data.Instance.WP.JiNengBG.transform.SetAsLastSibling();
                // Both duellists are moved after the background so they draw above it.
                chess1.transform.SetAsLastSibling();//重排节点
                chess2.transform.SetAsLastSibling();

                ////////////////战斗UI部分开始////////////////////
                //重排节点
                War_Data.Instance.WP.LiHui.SetAsLastSibling();
                //替换立绘图片
                War_Data.Instance.WP.LiHuiImage.sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(MyWuJiang.Icon);
                War_Data.Instance.WP.LiHuiName.text = myJNC.Name;
                War_Data.Instance.WP.JiNengBG_AllSelect.SetActive(false);
                War_Data.Instance.WP.LiHui.gameObject.SetActive(true);
                War_Data.Instance.WP.LiHuiBG.effectFactor = 1;
                War_Data.Instance.WP.LiHuiImage.transform.localPosition = War_Data.Instance.IconPos[Random.Range(0, War_Data.Instance.IconPos.Length)];
                War_Data.Instance.WP.LiHuiImage.transform.DOMove(Vector3.zero, 0.4f).SetEase(Ease.OutBack);
                //文字框

                War_Data.Instance.WP.LiHuiNameBG.DOFillAmount(1, 0.3f).SetDelay(0.3f).OnComplete(() =>
                {
                    War_Data.Instance.WP.LiHuiName.gameObject.SetActive(true);
                    War_Data.Instance.WP.LiHuiName.transform.localScale = new Vector3(2, 2, 2);
                    War_Data.Instance.WP.LiHuiName.transform.DOScale(1, 0.3f).SetEase(Ease.InQuart).OnComplete(() =>
                    {
                        //动特效
                        GameObject skillEffect= GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNengName"));
                        skillEffect.transform.position= new Vector3(War_Data.Instance.WP.LiHuiName.transform.position.x, War_Data.Instance.WP.LiHuiName.transform.position.y - 2, 0);
                        GameObject.Destroy(skillEffect, 1f);
                        //延迟缩小
                        War_Data.Instance.WP.LiHui.transform.DOScale(0, 0.2f).SetDelay(0.7f).OnComplete(() =>
                        {
                            War_Data.Instance.WP.LiHuiNameBG.fillAmount = 0;
                            War_Data.Instance.WP.LiHuiName.gameObject.SetActive(false);
                            War_Data.Instance.WP.LiHui.transform.localScale = Vector3.one;
                            War_Data.Instance.WP.LiHui.gameObject.SetActive(false);/////////////////////////////////////战斗UI部分结束/////////////////////////////////////////////

                            // The effect sits one unit in front of its piece at local scale 100,
                            // and as a child it moves with the piece.
                            chess1Eff = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng9"), chess1.transform);
                            chess1Eff.transform.localPosition = new Vector3(0,0,-1);
                            chess1Eff.transform.localScale = new Vector3(100f, 100f,100f);
                            chess2Eff = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng9"), chess2.transform);
                            chess2Eff.transform.localPosition = new Vector3(0, 0, -1);
                            chess2Eff.transform.localScale = new Vector3(100f, 100f, 100f);

                            MusicManager.instance.playEffect("diaochan", 0);

                            // Both pieces rush to the midpoint between them and back.
                            Vector3 movepos = GetBetweenPoint(chess1.transform.position, chess2.transform.position,0.5f);
                            Attack(movepos);
                            
                        });
                    });
                });

                 

            }
        }
    }

    /// <summary>
    /// One round: each piece waits 0.25s, tweens to moveto in 0.25s and, with Yoyo over two loops,
    /// returns, about 0.75s in total. Only chess2's tween carries the callback that resolves the
    /// round.
    /// </summary>
    private void Attack(Vector3 moveto)
    {
        chess1.transform.DOMove(moveto, 0.25f).SetDelay(0.25f).SetLoops(2,LoopType.Yoyo);
        chess2.transform.DOMove(moveto, 0.25f).SetDelay(0.25f).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
        {
            AttackIndex--;

            int howshang;
            // Both hits are computed before either piece's HP changes, so a piece killed this
            // round still lands its own hit.
            bool isCricritical = GetJiNengShangHai(out howshang, chess1.MB, chess2.MB);
            War_Data.Instance.WP.TextEffect("-" + howshang, chess2.transform.position, isCricritical, Color.red);
            int howshang2;
            isCricritical=GetJiNengShangHai(out howshang2, chess2.MB,chess1.MB);
            War_Data.Instance.WP.TextEffect("-" + howshang2, chess1.transform.position, isCricritical, Color.red);

            chess1.baseHp -= howshang2;
            if (chess1.getHP() <= 0)
            {
                //死了
                chess1.Die();
            }

            chess2.baseHp -= howshang;
            if (chess2.getHP() <= 0)
            {
                //死了
                chess2.Die();
            }

            // A death leaves its square without a piece, which ends the duel at once with no swap.
            if (!chess1.MB.HaveChess() || !chess2.MB.HaveChess())
            {
                GameObject.Destroy(chess1Eff.gameObject);
                GameObject.Destroy(chess2Eff.gameObject);
                GameObject.Destroy(effect);
                GameObject.Destroy(War_Data.Instance.WP.NowJineng.gameObject);
                War_Data.Instance.WP.NowJineng = null;//释放位置取消
                War_Data.Instance.WP.JiNengBG.SetActive(false);
                War_Data.Instance.WP.StartCoroutine(War_Data.Instance.WP.ShowAni());
            }
            else
            {
                // Recursion runs one more round while rounds remain; for example, a value of "3"
                // gives three rounds and then the swap. A value of 0 or less still gives exactly
                // one round, because the decrement happens before the check.
                if (AttackIndex > 0)
                {
                    Attack(moveto);
                }
                else
                {
                    Debug.Log("换位了");
                    // Both pieces shrink to zero, then exchange squares: zeMB keeps chess1's old
                    // square, each piece snaps to its new square's position, and each square's
                    // chess is pointed back at its new occupant before both grow back.
                    chess1.transform.DOScale(0, 0.5f).SetDelay(0.2f);
                    chess2.transform.DOScale(0, 0.5f).SetDelay(0.2f).OnComplete(() =>
                    {
                        Map_Button zeMB = chess1.MB;
                        chess1.MB = chess2.MB;
                        chess1.transform.position = chess1.MB.transform.position;
                        chess1.MB.chess = chess1;

                        chess2.MB = zeMB;
                        chess2.transform.position = chess2.MB.transform.position;
                        chess2.MB.chess = chess2;

                        chess1.transform.DOScale(1, 0.5f);
                        chess2.transform.DOScale(1, 0.5f).OnComplete(() =>
                        {
                            // The same teardown as the early ending: effects and marker destroyed,
                            // background hidden, control passed to ShowAni.
                            GameObject.Destroy(chess1Eff.gameObject);
                            GameObject.Destroy(chess2Eff.gameObject);
                            GameObject.Destroy(effect);
                            GameObject.Destroy(War_Data.Instance.WP.NowJineng.gameObject);
                            War_Data.Instance.WP.NowJineng = null;//释放位置取消
                            War_Data.Instance.WP.JiNengBG.SetActive(false);
                            War_Data.Instance.WP.StartCoroutine(War_Data.Instance.WP.ShowAni());
                        });
                    });
                }
            }
        });
    }

    /// <summary>
    /// effectFactor falls by 1 per second while the state is Launch.
    /// </summary>
    private void Update()
    {
        if (jiNengState == JiNengState.Launch)
        {
            War_Data.Instance.WP.LiHuiBG.effectFactor -= 1 * Time.deltaTime;
        }
    }


    /// <summary>
    /// Returns the point at the given fraction from start to end, for example (2,0,0) for (0,0,0)
    /// to (4,0,0) at 0.5. If the two points are equal, the result is start.
    /// </summary>
    Vector3 GetBetweenPoint(Vector3 start, Vector3 end, float percent=0.5f)
    {
        Vector3 direction = (end - start).normalized;
        float distance = Vector3.Distance(start, end);
        return direction * (distance * percent) + start;
    }

}
