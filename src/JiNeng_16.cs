/*
 * Heals the acting unit, and every non-opponent chess on the eight cells that MyWuJiang.MB
 * references around it, by a share of the unit's attack. The heal comes after a chained portrait
 * animation. UseJiNeng charges anger and cooldown at once and sets Launch, then nests DOTween
 * completion callbacks: portrait slide, name fill and scale, a name flash, portrait shrink, and a
 * growing JiNeng16 effect. When the effect finishes growing the heals are applied; after it
 * shrinks again the skill is torn down and ShowAni starts. Update fades LiHuiBG during Launch, and
 * GetJiNengShangHai rolls each amount with its own critical check.
 */
using DG.Tweening;
using UnityEngine;

public class JiNeng_16 : JiNeng
{
    /// <summary>
    /// Fraction of baseAttack that each heal gives before any critical multiplier.
    /// </summary>
    private float shanghai;
    private int BuffLife = 0;

    private GameObject effect;

    private bool isRoboting = false;
    private int RobitIndex = 0;

    public override void UseJiNeng()
    {
        // The last character of Value is dropped and the rest is read as a percentage, so "25"
        // followed by one character gives 0.25.
        shanghai = float.Parse(myJNC.Value.Substring(0, myJNC.Value.Length - 1)) / 100f;

        // There is no target selection. The state goes straight to Launch, which starts the
        // LiHuiBG fade in Update, and the cost is paid before any animation plays.
        jiNengState = JiNengState.Launch;

        Singleton<War_Data>.Instance.Now_Player.ReduceAnger(myJNC.Power);
        MyWuJiang.AddCd(int.Parse(myJNC.CD));

        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        // Each SetAsLastSibling moves its object to the end of its parent's children. Among
        // siblings that share a parent, the three calls leave JiNengBG, then MyWuJiang, then LiHui
        // last, so LiHui is drawn over the other two.
        Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();
        MyWuJiang.transform.SetAsLastSibling();
        Singleton<War_Data>.Instance.WP.LiHui.SetAsLastSibling();
        Singleton<War_Data>.Instance.WP.LiHuiImage.sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(MyWuJiang.Icon);

        Singleton<War_Data>.Instance.WP.LiHuiName.text = myJNC.Name;

        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);

        Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(true);
        // Starts the fade at 1. Update lowers it by one per second while the state is Launch.
        Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor = 1f;

        // The portrait starts at a random IconPos entry and moves to the world origin over 0.4 s
        // with an overshoot.
        Singleton<War_Data>.Instance.WP.LiHuiImage.transform.localPosition = Singleton<War_Data>.Instance.IconPos[UnityEngine.Random.Range(0, Singleton<War_Data>.Instance.IconPos.Length)];
        Singleton<War_Data>.Instance.WP.LiHuiImage.transform.DOMove(Vector3.zero, 0.4f).SetEase(Ease.OutBack);

        // Everything after this runs in completion callbacks, so each stage waits for the previous
        // one. The name fill starts after 0.3 s and lasts 0.3 s, then the name shrinks from scale
        // 2 to 1 over 0.3 s.
        Singleton<War_Data>.Instance.WP.LiHuiNameBG.DOFillAmount(1, 0.3f).SetDelay(0.3f).OnComplete(() =>
        {
            Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(true);
            Singleton<War_Data>.Instance.WP.LiHuiName.transform.localScale = new Vector3(2, 2, 2);
            Singleton<War_Data>.Instance.WP.LiHuiName.transform.DOScale(1, 0.3f).SetEase(Ease.InQuart).OnComplete(() =>
            {
                GameObject guang = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNengName"));
                // The flash sits 2 units below the name and is destroyed after 1 second.
                guang.transform.position = new Vector3(Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.x, Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.y - 2, 0);
                Destroy(guang, 1);

                // The portrait shrinks away after a further 0.7 s. Its callback restores the fill,
                // scale and visibility so the next use starts from the same state.
                Singleton<War_Data>.Instance.WP.LiHui.transform.DOScale(0, 0.2f).SetDelay(0.7f).OnComplete(() =>
                {

                    Singleton<War_Data>.Instance.WP.LiHuiNameBG.fillAmount = 0;
                    Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(false);
                    Singleton<War_Data>.Instance.WP.LiHui.transform.localScale = Vector3.one;
                    Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(false);

                    MusicManager.instance.playEffect("xiaoqiao");

                    // The effect sits at the unit's x and y with z 0, is turned 90 degrees on x,
                    // and grows from 0 to 3.2 over 0.8 s. The heals happen when the growth ends.
                    effect = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng16"));
                    effect.transform.position = new Vector3(MyWuJiang.transform.position.x, MyWuJiang.transform.position.y, 0);
                    effect.transform.localEulerAngles = new Vector3(90, 0, 0);
                    effect.transform.localScale = Vector3.zero;
                    effect.transform.DOScale(3.2f, 0.8f).OnComplete(() =>
                    {
                        //生命
                        int addhp = 0;
                        // The unit heals first. Each gain is capped at baseHpMax, but the floating
                        // text shows the rolled amount, so a roll of 13 at 95 of 100 shows +13 and
                        // leaves 100.
                        bool istouxi = GetJiNengShangHai(out addhp);
                        MyWuJiang.baseHp += addhp;
                        if (MyWuJiang.baseHp > MyWuJiang.baseHpMax)
                        {
                            MyWuJiang.baseHp = MyWuJiang.baseHpMax;
                        }
                        Singleton<War_Data>.Instance.WP.TextEffect("+" + addhp, MyWuJiang.transform.position, istouxi, Color.green);

                        // Each of the eight neighbour references is checked on its own: it must
                        // exist and hold a chess that is not an opponent. Each healed chess gets
                        // its own call, so critical rolls are independent.
                        if (MyWuJiang.MB.UP != null && MyWuJiang.MB.UP.HaveChess() && !MyWuJiang.MB.UP.chess.isOpponent())
                        {
                            int addhp1 = 0;
                            bool istouxi1 = GetJiNengShangHai(out addhp1);
                            MyWuJiang.MB.UP.chess.baseHp += addhp1;
                            if (MyWuJiang.MB.UP.chess.baseHp > MyWuJiang.MB.UP.chess.baseHpMax)
                            {
                                MyWuJiang.MB.UP.chess.baseHp = MyWuJiang.MB.UP.chess.baseHpMax;
                            }
                            Singleton<War_Data>.Instance.WP.TextEffect("+" + addhp1, MyWuJiang.MB.UP.transform.position, istouxi1, Color.green);
                        }

                        if (MyWuJiang.MB.Down != null && MyWuJiang.MB.Down.HaveChess() && !MyWuJiang.MB.Down.chess.isOpponent())
                        {
                            int addhp1 = 0;
                            bool istouxi1 = GetJiNengShangHai(out addhp1);
                            MyWuJiang.MB.Down.chess.baseHp += addhp1;
                            if (MyWuJiang.MB.Down.chess.baseHp > MyWuJiang.MB.Down.chess.baseHpMax)
                            {
                                MyWuJiang.MB.Down.chess.baseHp = MyWuJiang.MB.Down.chess.baseHpMax;
                            }
                            Singleton<War_Data>.Instance.WP.TextEffect("+" + addhp1, MyWuJiang.MB.Down.transform.position, istouxi1, Color.green);
                        }
                        if (MyWuJiang.MB.Left != null && MyWuJiang.MB.Left.HaveChess() && !MyWuJiang.MB.Left.chess.isOpponent())
                        {
                            int addhp1 = 0;
                            bool istouxi1 = GetJiNengShangHai(out addhp1);
                            MyWuJiang.MB.Left.chess.baseHp += addhp1;
                            if (MyWuJiang.MB.Left.chess.baseHp > MyWuJiang.MB.Left.chess.baseHpMax)
                            {
                                MyWuJiang.MB.Left.chess.baseHp = MyWuJiang.MB.Left.chess.baseHpMax;
                            }
                            Singleton<War_Data>.Instance.WP.TextEffect("+" + addhp1, MyWuJiang.MB.Left.transform.position, istouxi1, Color.green);
                        }
                        if (MyWuJiang.MB.Right != null && MyWuJiang.MB.Right.HaveChess() && !MyWuJiang.MB.Right.chess.isOpponent())
                        {
                            int addhp1 = 0;
                            bool istouxi1 = GetJiNengShangHai(out addhp1);
                            MyWuJiang.MB.Right.chess.baseHp += addhp1;
                            if (MyWuJiang.MB.Right.chess.baseHp > MyWuJiang.MB.Right.chess.baseHpMax)
                            {
                                MyWuJiang.MB.Right.chess.baseHp = MyWuJiang.MB.Right.chess.baseHpMax;
                            }
                            Singleton<War_Data>.Instance.WP.TextEffect("+" + addhp1, MyWuJiang.MB.Right.transform.position, istouxi1, Color.green);
                        }
                        if (MyWuJiang.MB.LeftUP != null && MyWuJiang.MB.LeftUP.HaveChess() && !MyWuJiang.MB.LeftUP.chess.isOpponent())
                        {
                            int addhp1 = 0;
                            bool istouxi1 = GetJiNengShangHai(out addhp1);
                            MyWuJiang.MB.LeftUP.chess.baseHp += addhp1;
                            if (MyWuJiang.MB.LeftUP.chess.baseHp > MyWuJiang.MB.LeftUP.chess.baseHpMax)
                            {
                                MyWuJiang.MB.LeftUP.chess.baseHp = MyWuJiang.MB.LeftUP.chess.baseHpMax;
                            }
                            Singleton<War_Data>.Instance.WP.TextEffect("+" + addhp1, MyWuJiang.MB.LeftUP.transform.position, istouxi1, Color.green);
                        }
                        if (MyWuJiang.MB.LeftDown != null && MyWuJiang.MB.LeftDown.HaveChess() && !MyWuJiang.MB.LeftDown.chess.isOpponent())
                        {
                            int addhp1 = 0;
                            bool istouxi1 = GetJiNengShangHai(out addhp1);
                            MyWuJiang.MB.LeftDown.chess.baseHp += addhp1;
                            if (MyWuJiang.MB.LeftDown.chess.baseHp > MyWuJiang.MB.LeftDown.chess.baseHpMax)
                            {
                                MyWuJiang.MB.LeftDown.chess.baseHp = MyWuJiang.MB.LeftDown.chess.baseHpMax;
                            }
                            Singleton<War_Data>.Instance.WP.TextEffect("+" + addhp1, MyWuJiang.MB.LeftDown.transform.position, istouxi1, Color.green);
                        }
                        if (MyWuJiang.MB.RightUP != null && MyWuJiang.MB.RightUP.HaveChess() && !MyWuJiang.MB.RightUP.chess.isOpponent())
                        {
                            int addhp1 = 0;
                            bool istouxi1 = GetJiNengShangHai(out addhp1);
                            MyWuJiang.MB.RightUP.chess.baseHp += addhp1;
                            if (MyWuJiang.MB.RightUP.chess.baseHp > MyWuJiang.MB.RightUP.chess.baseHpMax)
                            {
                                MyWuJiang.MB.RightUP.chess.baseHp = MyWuJiang.MB.RightUP.chess.baseHpMax;
                            }
                            Singleton<War_Data>.Instance.WP.TextEffect("+" + addhp1, MyWuJiang.MB.RightUP.transform.position, istouxi1, Color.green);
                        }
                        if (MyWuJiang.MB.RightDown != null && MyWuJiang.MB.RightDown.HaveChess() && !MyWuJiang.MB.RightDown.chess.isOpponent())
                        {
                            int addhp1 = 0;
                            bool istouxi1 = GetJiNengShangHai(out addhp1);
                            MyWuJiang.MB.RightDown.chess.baseHp += addhp1;
                            if (MyWuJiang.MB.RightDown.chess.baseHp > MyWuJiang.MB.RightDown.chess.baseHpMax)
                            {
                                MyWuJiang.MB.RightDown.chess.baseHp = MyWuJiang.MB.RightDown.chess.baseHpMax;
                            }
                            Singleton<War_Data>.Instance.WP.TextEffect("+" + addhp1, MyWuJiang.MB.RightDown.transform.position, istouxi1, Color.green);
                        }



                        // After the heals the effect waits 0.5 s and shrinks over 0.5 s. Only then
                        // is the skill object removed and ShowAni started.
                        effect.transform.DOScale(0, 0.5f).SetDelay(0.5f).OnComplete(() =>
                        {
                            Destroy(effect);
                            Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                            Singleton<War_Data>.Instance.WP.NowJineng = null;
                            Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);

                            Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
                        });
                    });



                });
            });
        });


    }

    /// <summary>
    /// From the 1 set in UseJiNeng, effectFactor reaches 0 after about one second. It keeps falling
    /// each frame for as long as jiNengState is Launch.
    /// </summary>
    private void Update()
    {
        if (jiNengState == JiNengState.Launch)
        {
            Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor -= 1f * Time.deltaTime;
        }
    }

    /// <summary>
    /// 获取技能 增加生命
    /// </summary>
    /// <param name="addhp">增加的生命</param>
    /// <returns>是否暴击</returns>
    public bool GetJiNengShangHai(out int addhp)
    {
        // The base amount is baseAttack times shanghai, rounded half away from zero, so 50 * 0.25
        // = 12.5 gives 13.
        float hp = MyWuJiang.baseAttack * shanghai;

        addhp = (int)System.Math.Round((double)hp, 0, System.MidpointRounding.AwayFromZero);

        //计算暴击伤害
        float rate = MyWuJiang.criticalStrikeRate;
        // The rate is scaled to a percentage and compared with an integer from 0 to 99. So 0.25
        // becomes 25 and rolls of 0 to 24 crit, a 25% chance; a rate of 1 or more always crits.
        rate *= 100;

        if (UnityEngine.Random.Range(0, 100) < rate)
        {
            // The multiplier applies to the unrounded amount and replaces the non-critical value,
            // so 12.5 * 1.5 = 18.75 gives 19.
            hp *= MyWuJiang.criticalHurtRate;
            addhp = (int)System.Math.Round((double)hp, 0, System.MidpointRounding.AwayFromZero);
            return true;
        }
        return false;
    }
    /// <summary>
    /// The robot takes the player path, and RobotCanUse allows it unconditionally because no target
    /// is needed.
    /// </summary>
    public override void RobotUseJiNeng()
    {
        isRoboting = true;
        UseJiNeng();
    }

    public override bool RobotCanUse()
    {
        return true;
    }
}
