/*
 * Implements a skill that swaps the caster with a chosen enemy piece and then damages that piece
 * based on how far apart the two squares were. A human player opens the selection overlay through
 * UseJiNeng, while the AI path goes through RobotCanUse and then RobotUseJiNeng. Both routes meet
 * in onJiNengTouch, which runs a chain of DOTween callbacks: portrait banner, effects, position
 * swap, and finally damage. The coefficients parsed from myJNC.Value must be set before
 * GetJiNengShangHai runs inside that chain.
 */
using System.Collections.Generic;
using UnityEngine;
using UIFrameWork;
using LitJson;
using System;
using DG.Tweening;

public class JiNeng_24 : JiNeng
{
    /// <summary>
    /// Base damage multiplier, to which jinengAttackadd is added once per square of row plus column
    /// distance.
    /// </summary>
    private float jinengAttack;//技能的范围伤害系数
    private float jinengAttackadd;//技能的范围伤害系数 伤害加成值
    private bool isRoboting;
    private int RobitIndex;
    private RobotChess jinengRC;

    GameObject effect1;//被换位的棋子特效
    GameObject effect2;//换位的棋子特效

    /// <summary>
    /// Shows the overlay and moves every enemy piece to last sibling so the pieces draw above it
    /// and can be clicked. It also parses both coefficients from the two '|'-separated parts of
    /// myJNC.Value.
    /// </summary>
    public override void UseJiNeng()
    {
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_Text.text = myJNC.Guide;
        Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();

        List<Chess> enemies = Singleton<War_Data>.Instance.ChessList.FindAll(a => a.isOpponent());
        for (int i = 0; i < enemies.Count; i++)
        {
            enemies[i].transform.SetAsLastSibling();
        }

        var values = myJNC.Value.Split('|');
        // Substring drops each part's final character before parsing, so a part such as 150
        // followed by one trailing character becomes 1.5.
        jinengAttack = float.Parse(values[0].Substring(0, values[0].Length - 1)) / 100f;
        jinengAttackadd = float.Parse(values[1].Substring(0, values[1].Length - 1)) / 100f;
    }
    /// <summary>
    /// While the skill is in Launch, the portrait background's effectFactor falls by 1 per second
    /// from the 1 set in onJiNengTouch.
    /// </summary>
    private void Update()
    {
        if (jiNengState == JiNengState.Launch)
        {
            Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor -= 1 * Time.deltaTime;
        }
    }


    /// <summary>
    /// The AI skips the selection overlay and feeds the square of a random opponent piece straight
    /// into onJiNengTouch, which still requires the Select state.
    /// </summary>
    public override void RobotUseJiNeng()
    {
        isRoboting = true;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);

        // Random.Range with int bounds excludes the upper bound. If no opponent piece exists, enemies
        // is empty and the indexing throws.
        List<Chess> enemies = Singleton<War_Data>.Instance.ChessList.FindAll(a => a.isOpponent());
        onJiNengTouch(enemies[UnityEngine.Random.Range(0, enemies.Count)].MB);
    }

    /// <summary>
    /// Fills in the coefficients for the AI route, because RobotUseJiNeng does not parse them; it
    /// reports the skill as usable regardless of board state.
    /// </summary>
    public override bool RobotCanUse()
    {

        var values = myJNC.Value.Split('|');
        jinengAttack = float.Parse(values[0].Substring(0, values[0].Length - 1)) / 100f;
        jinengAttackadd = float.Parse(values[1].Substring(0, values[1].Length - 1)) / 100f;

        return true;
    }

    /// <summary>
    /// Returns whether the hit is critical and outputs the rounded damage through shanghai. The gap
    /// sum is symmetric, so calling it after the swap gives the same distance as before.
    /// </summary>
    public bool GetJiNengShangHai(out int shanghai,Chess chess)
    {
        int index1 = Singleton<War_Data>.Instance.Map_ButtonList.IndexOf(MyWuJiang.MB);
        int index2 = Singleton<War_Data>.Instance.Map_ButtonList.IndexOf(chess.MB);
        //面对9*9 及7*7地图的特殊各种比较
        int rowGap = 0, colGap = 0;
        // Map_Type 2 is treated as a 9-wide grid and anything else as 7-wide. For example, indices
        // 20 and 40 on the 9-wide grid are rows 2 and 4 and columns 2 and 4, giving gaps of 2 and
        // 2.
        if (Singleton<War_Data>.Instance.Map_Type == 2)
        {
            rowGap = Math.Abs(index1 / 9 - index2 / 9);
            colGap = Math.Abs(index1 % 9 - index2 % 9);
            Debug.Log("相差" + rowGap + colGap);
        }
        else
        {
            rowGap = Math.Abs(index1 / 7 - index2 / 7);
            colGap = Math.Abs(index1 % 7 - index2 % 7);
            Debug.Log("相差" + rowGap + "==" + colGap);
        }

        // Example: baseAttack 100, coefficients 1.5 and 0.1, gaps 2 and 1, finalInjuryFree 0.2
        // give 100 × (1.5 + 0.3) × 0.8 = 144.
        float hurt = MyWuJiang.baseAttack * (jinengAttack + jinengAttackadd * (rowGap + colGap)) * (1 - chess.finalInjuryFree);

        shanghai = (int)Math.Round(hurt, 0, MidpointRounding.AwayFromZero);

        // Critical chance is the attacker's rate minus the target's resistance, scaled to 0–100.
        // Random.Range(0, 100) yields 0–99, so a rate of 0.3 − 0.1 = 0.2 makes 20 of the 100
        // values critical.
        float rate = MyWuJiang.criticalStrikeRate - chess.antiStrikeRate;
        rate *= 100;
        if (UnityEngine.Random.Range(0, 100) < rate)
        {
            // The critical multiplier applies to the already reduced hurt, and the result is
            // rounded again.
            hurt *= MyWuJiang.criticalHurtRate;
            shanghai = (int)Math.Round(hurt, 0, MidpointRounding.AwayFromZero);
            return true;
        }
        return false;
    }
    [SerializeField]
    List<Map_Button> MBList = new List<Map_Button>();

    /// <summary>
    /// Every instance subscribes to the global touch and give-up events. Removing the listeners in
    /// OnDestroy keeps a destroyed skill from receiving later events.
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
    /// Tears down the current skill object and hides the overlay without spending anger or adding
    /// cooldown.
    /// </summary>
    void onGiveUp()
    {
        GameObject.Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
    }

    void onJiNengTouch(Map_Button MB)
    {
        Debug.Log("发动！！！！");
        // State moves to Launch at once, so touches arriving during the long animation chain are
        // ignored.
        if (jiNengState == JiNengState.Select)
        {
            if (MB.HaveChess() && MB.chess.isOpponent())
            {
                jiNengState = JiNengState.Launch;

                // Anger and cooldown are charged as soon as a valid target is picked, before any
                // animation plays.
                Singleton<War_Data>.Instance.Now_Player.ReduceAnger(myJNC.Power);//技能怒气消耗
                MyWuJiang.AddCd(int.Parse(myJNC.CD));//技能冷却时间

                Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();
                Singleton<War_Data>.Instance.WP.LiHui.SetAsLastSibling();
                Singleton<War_Data>.Instance.WP.LiHuiImage.sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(MyWuJiang.Icon);
                Singleton<War_Data>.Instance.WP.LiHuiName.text = myJNC.Name;
                Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);
                Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(true);

                Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor = 1;
                // The portrait starts at a random preset offset, then tweens to the origin with an
                // overshoot ease.
                Singleton<War_Data>.Instance.WP.LiHuiImage.transform.localPosition = Singleton<War_Data>.Instance.IconPos[UnityEngine.Random.Range(0, Singleton<War_Data>.Instance.IconPos.Length)];


                Singleton<War_Data>.Instance.WP.LiHuiImage.transform.DOMove(Vector3.zero, 0.4f).SetEase(Ease.OutBack);
                Singleton<War_Data>.Instance.WP.LiHuiNameBG.DOFillAmount(1, 0.3f).SetDelay(0.3f).OnComplete(delegate ()
                {
                    Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(true);
                    Singleton<War_Data>.Instance.WP.LiHuiName.transform.localScale = new Vector3(2, 2, 2);
                    Singleton<War_Data>.Instance.WP.LiHuiName.transform.DOScale(1f, 0.3f).SetEase(Ease.InQuart).OnComplete(delegate ()
                    {
                        GameObject pre = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNengName"));
                        pre.transform.position = new Vector3(Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.x, Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.y - 2, 0);
                        GameObject.Destroy(pre, 1f);

                        Singleton<War_Data>.Instance.WP.LiHui.transform.DOScale(0, 0.2f).SetDelay(0.7f).OnComplete(delegate ()
                        {
                            Singleton<War_Data>.Instance.WP.LiHuiNameBG.fillAmount = 0;
                            Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(false);
                            Singleton<War_Data>.Instance.WP.LiHui.transform.localScale = Vector3.one;
                            Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(false);

                            MusicManager.instance.playEffect("zhenji1");

                            MyWuJiang.transform.SetAsLastSibling();
                            effect1 = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng24"));
                            effect1.transform.position = new Vector3(MyWuJiang.transform.position.x, MyWuJiang.transform.position.y, 0);
                            effect1.transform.localScale = Vector3.zero;
                            // Each effect grows over 0.5s. Its piece then shrinks to nothing after
                            // 0.8s, and the effect itself shrinks after 0.7s.
                            effect1.transform.DOScale(2, 0.5f).OnComplete(() =>
                            {
                                MyWuJiang.transform.DOScale(0f, 0.1f).SetDelay(0.8f);

                                effect1.transform.DOScale(0, 0.2f).SetDelay(0.7f).SetEase(Ease.InBack);
                            });
                            MB.chess.transform.SetAsLastSibling();
                            effect2 = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng24"));
                            effect2.transform.position = new Vector3(MB.transform.position.x, MB.transform.position.y, 0);
                            effect2.transform.localScale = Vector3.zero;
                            effect2.transform.DOScale(2, 0.5f).OnComplete(() =>
                            {
                                MB.chess.transform.DOScale(0f, 0.1f).SetDelay(0.8f);

                                // Only effect2's shrink completion performs the swap, so the swap
                                // waits for both pieces to be hidden on the same timing.
                                effect2.transform.DOScale(0, 0.2f).SetDelay(0.7f).SetEase(Ease.InBack).OnComplete(() =>
                                {
                                    // This must run before the next line, because it reads the
                                    // caster's old position.
                                    MB.chess.transform.position = MyWuJiang.transform.position;
                                    MyWuJiang.transform.position = MB.transform.position;

                                    Chess AttackChess = MB.chess;

                                    // Re-links both pieces and both squares crosswise so each
                                    // square's chess and each piece's MB agree after the swap.
                                    AttackChess.MB = MyWuJiang.MB;
                                    AttackChess.MB.chess = AttackChess;
                                    MyWuJiang.MB = MB;
                                    MyWuJiang.MB.chess = MyWuJiang;

                                    effect1.transform.DOScale(2, 0.5f);
                                    effect2.transform.DOScale(2, 0.5f);
                                    MyWuJiang.transform.DOScale(1, 0.5f);

                                    AttackChess.transform.DOScale(1f, 0.5f).OnComplete(delegate ()//之后为棋子动画
                                    {
                                        Destroy(effect2);
                                        MusicManager.instance.playEffect("zhenji2");

                                        // Effect1 flattens into a horizontal streak, and damage
                                        // lands when that tween finishes.
                                        effect1.transform.DOScale(new Vector3(6,0,0), 0.2f).OnComplete(() =>
                                        {

                                            int hurt_V = 0;
                                            bool isCri = GetJiNengShangHai(out hurt_V, AttackChess);

                                            // Damage is taken from baseHp, and the piece dies only
                                            // once getHP reaches zero or below.
                                            AttackChess.baseHp -= hurt_V;
                                            Singleton<War_Data>.Instance.WP.TextEffect("-" + hurt_V, AttackChess.transform.position,isCri, Color.red);
                                            if (AttackChess.getHP() <= 0)
                                            {
                                                AttackChess.Die();
                                            }

                                            Destroy(effect1);

                                            // Same teardown as onGiveUp, followed by the coroutine
                                            // ShowAni on the war panel.
                                            GameObject.Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                                            Singleton<War_Data>.Instance.WP.NowJineng = null;
                                            Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);

                                            Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
                                        });
                                        AttackChess.transform.DOShakePosition(0.2f, 20, 100).SetDelay(0.1f);
                                    });
                                });
                            });
                        });
                    });
                });
            }
            else
            {
                // Any click on an empty square or a friendly piece keeps the Select state, so the
                // player can pick again.
                UIManager.instance.ShowTips("請選擇敵方棋子作為攻擊目標",0);
            }
        }
    }

    /// <summary>
    /// 获取某一抛物线上特定位置的点
    /// </summary>
    /// <param name="start">抛物线的起点</param>
    /// <param name="end">抛物线的终点</param>
    /// <param name="percent">起点到终点之间点所占百分比</param>
    /// <returns></returns>
    private Vector3 GetBetweenPoint(Vector3 start, Vector3 end, float percent = 0.5f)
    {
        // Moves a straight-line fraction from start toward end; for example, start (0,0,0), end
        // (10,0,0) and percent 0.5 give (5,0,0). If start equals end, dir is zero and start is
        // returned.
        Vector3 dir = (end - start).normalized;//获取方向
        float distance = Vector3.Distance(start, end);//获取两点之间的距离
        return dir * (distance * percent) + start;//获取在两个点之间percent百分之几这里的的点
    }
}
