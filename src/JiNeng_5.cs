/*
 * Implements a skill whose targets are enemy pieces on the caster's row or column, with damage
 * that grows with distance. UseJiNeng (player) or RobotCanUse (AI) walks all four straight lines
 * from the caster's cell and fills MBList with opponent-occupied cells. A JINNENG_TOUCH event, or
 * RobotUseJiNeng picking at random, then sends a cell to onJiNengTouch. onJiNengTouch checks the
 * cell against MBList, pays anger and cooldown, and plays a chained tween sequence. The last
 * callback counts the cells between caster and target into xiangcha, applies GetJiNengShangHai
 * damage, destroys WP.NowJineng and starts WP.ShowAni.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UIFrameWork;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class JiNeng_5 : JiNeng {
    /// <summary>
    /// Base damage multiplier from the first '|' part of myJNC.Value, as a fraction.
    /// </summary>
    private float jinengAttack;
    /// <summary>
    /// Extra multiplier per cell between caster and target, from the second '|' part of
    /// myJNC.Value.
    /// </summary>
    private float jinengAttackAdd;
    /// <summary>
    /// Count of cells strictly between caster and target; set in onJiNengTouch just before
    /// GetJiNengShangHai reads it, so adjacent targets give 0.
    /// </summary>
    private int xiangcha = 0;

    public override void UseJiNeng() {
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_Text.text = myJNC.Guide;
        // The background is moved to the top first so the pieces moved after it in the loops below
        // draw above it and appear highlighted.
        Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();

        // Each walk follows the neighbour links until null and does not stop at occupied cells, so
        // every enemy anywhere on the caster's row or column becomes a target.
        var mb = MyWuJiang.MB.UP;
        while (mb != null) {
            if (mb.HaveChess() && mb.chess.isOpponent()) {
                mb.chess.transform.SetAsLastSibling();
                MBList.Add(mb);
            }

            mb = mb.UP;
        }

        mb = MyWuJiang.MB.Down;
        while (mb != null) {
            if (mb.HaveChess() && mb.chess.isOpponent()) {
                mb.chess.transform.SetAsLastSibling();
                MBList.Add(mb);
            }

            mb = mb.Down;
        }

        mb = MyWuJiang.MB.Left;
        while (mb != null) {
            if (mb.HaveChess() && mb.chess.isOpponent()) {
                mb.chess.transform.SetAsLastSibling();
                MBList.Add(mb);
            }

            mb = mb.Left;
        }

        mb = MyWuJiang.MB.Right;
        while (mb != null) {
            if (mb.HaveChess() && mb.chess.isOpponent()) {
                mb.chess.transform.SetAsLastSibling();
                MBList.Add(mb);
            }

            mb = mb.Right;
        }

        var dmgList = myJNC.Value.Split('|');
        // Each part loses its last character before parsing and is divided by 100; for example
        // "30%" gives 0.3.
        jinengAttack = float.Parse(dmgList[0].Substring(0, dmgList[0].Length - 1)) / 100;
        jinengAttackAdd = float.Parse(dmgList[1].Substring(0, dmgList[1].Length - 1)) / 100;
    }

    private List<Map_Button> MBList = new List<Map_Button>();

    void Update() {
        // LiHuiBG.effectFactor is set to 1 at launch, so losing 1 per second brings it to 0 after
        // about one second of frames.
        if (jiNengState == JiNengState.Launch) {
            //逐渐淡出
            Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor -= 1 * Time.deltaTime;
        }
    }

    bool isRoboting = false;
    int RobitIndex;
    private GameObject effect;

    /// <summary>
    /// Relies on MBList already being filled by RobotCanUse; an empty list would make the index
    /// below invalid.
    /// </summary>
    public override void RobotUseJiNeng() {
        isRoboting = true;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);
        var mb = MBList[Random.Range(0, MBList.Count)];
        // Goes through the same path as a player touch, so it only acts while jiNengState is
        // Select.
        onJiNengTouch(mb);
    }

    public override bool RobotCanUse() {
        // Parses the same damage values as UseJiNeng because the AI path never calls UseJiNeng.
        var dmgList = myJNC.Value.Split('|');
        jinengAttack = float.Parse(dmgList[0].Substring(0, dmgList[0].Length - 1)) / 100;
        jinengAttackAdd = float.Parse(dmgList[1].Substring(0, dmgList[1].Length - 1)) / 100;
        //准备存储一个可以攻击的OP地址列表
        var mb = MyWuJiang.MB.UP;
        while (mb != null) {
            if (mb.HaveChess() && mb.chess.isOpponent()) {
                MBList.Add(mb);
            }

            mb = mb.UP;
        }

        mb = MyWuJiang.MB.Down;
        while (mb != null) {
            if (mb.HaveChess() && mb.chess.isOpponent()) {
                MBList.Add(mb);
            }

            mb = mb.Down;
        }

        mb = MyWuJiang.MB.Left;
        while (mb != null) {
            if (mb.HaveChess() && mb.chess.isOpponent()) {
                MBList.Add(mb);
            }

            mb = mb.Left;
        }

        mb = MyWuJiang.MB.Right;
        while (mb != null) {
            if (mb.HaveChess() && mb.chess.isOpponent()) {
                MBList.Add(mb);
            }

            mb = mb.Right;
        }

        // With no reachable enemy, the current skill object is removed and the caller is told the
        // AI cannot use it.
        if (MBList.Count > 0) {
            return true;
        }

        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        return false;
    }

    public override bool GetJiNengShangHai(out int shanghai, Map_Button MB) {
        // Example: baseAttack 100, jinengAttack 0.3, jinengAttackAdd 0.1, xiangcha 2,
        // finalInjuryFree 0.2 gives 100 × (0.3 + 0.2) × 0.8 = 40.
        float shanghail = MyWuJiang.baseAttack * (jinengAttack + jinengAttackAdd * xiangcha) *
                          (1 - MB.chess.finalInjuryFree);
        shanghai = (int)Math.Round(shanghail, 0, MidpointRounding.AwayFromZero);
        // Critical chance is the caster's rate minus the target's resistance, scaled to percent;
        // for example 0.25 − 0.05 gives 20, and Random.Range(0, 100) yields integers 0–99, so 20
        // of 100 outcomes crit.
        float lv = MyWuJiang.criticalStrikeRate - MB.chess.antiStrikeRate;
        lv *= 100;
        if (Random.Range(0, 100) < lv) {
            // The unrounded value is multiplied before rounding again, so the critical damage is
            // not rounded twice.
            shanghail *= MyWuJiang.criticalHurtRate;
            shanghai = (int)Math.Round(shanghail, 0, MidpointRounding.AwayFromZero);
            return true;
        }

        return false;
    }

    private void Awake() {
        // Touch and give-up events arrive through EventCenter rather than direct calls from the
        // UI.
        EventCenter.AddListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
        EventCenter.AddListener(eEventType.JINNENG_GIVEUP, onGiveUp);
    }

    private void OnDestroy() {
        // Unsubscribing keeps EventCenter from calling into this object after it is destroyed.
        EventCenter.RemoveListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
        EventCenter.RemoveListener(eEventType.JINNENG_GIVEUP, onGiveUp);
    }

    void onGiveUp() {
        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
    }

    /// <summary>
    /// 玩家点击敌方棋子
    /// </summary>
    /// <param name="MB"></param>
    void onJiNengTouch(Map_Button MB) {
        
        /**
         * 目标可以被选中的情况
         * 1.在敌人棋子上
         */
        Debug.Log("发动！！！！");
        if (jiNengState == JiNengState.Select) {
            // MBList membership means only cells gathered by the line walks can be chosen, even if
            // another cell holds an enemy.
            if (MB.HaveChess() && MB.chess.isOpponent() && MBList.Contains(MB)) {
            // The state leaves Select at once, so further touches during the animation are
            // ignored.
            jiNengState = JiNengState.Launch;
            Singleton<War_Data>.Instance.Now_Player.ReduceAnger(myJNC.Power);
            MyWuJiang.AddCd(int.Parse(myJNC.CD));
            Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();
            MyWuJiang.transform.SetAsLastSibling();

            MB.chess.transform.SetAsLastSibling();
            Singleton<War_Data>.Instance.WP.LiHui.SetAsLastSibling();
            Singleton<War_Data>.Instance.WP.LiHuiImage.sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(MyWuJiang.Icon);
            Singleton<War_Data>.Instance.WP.LiHuiName.text = myJNC.Name;
            Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);
            Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(true);
            Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor = 1;
            // The portrait starts at a random entry of IconPos and slides to the origin.
            Singleton<War_Data>.Instance.WP.LiHuiImage.transform.localPosition =
                Singleton<War_Data>.Instance.IconPos[Random.Range(0, Singleton<War_Data>.Instance.IconPos.Length)];
            Singleton<War_Data>.Instance.WP.LiHuiImage.transform.DOMove(Vector3.zero, 0.4f).SetEase(Ease.OutBack);
            // Each step below starts in the previous tween's OnComplete, so the damage is applied
            // only after the whole portrait, name and projectile sequence has played.
            Singleton<War_Data>.Instance.WP.LiHuiNameBG.DOFillAmount(1, 0.3f).SetDelay(0.3f).OnComplete(() => {
                Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(true);
                Singleton<War_Data>.Instance.WP.LiHuiName.transform.localScale = new Vector3(2, 2, 2);
                Singleton<War_Data>.Instance.WP.LiHuiName.transform.DOScale(1, 0.3f).SetEase(Ease.InQuart).OnComplete(() => {
                    var eff = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNengName"));
                    eff.transform.position = new Vector3(Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.x,
                        Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.y - 2, 0f);
                    Destroy(eff, 1f);
                    Singleton<War_Data>.Instance.WP.LiHui.transform.DOScale(0, 0.2f).SetDelay(0.7f).OnComplete(() => {
                        // Resets the fill, name, scale and visibility so the shared portrait panel
                        // starts clean the next time any skill uses it.
                        Singleton<War_Data>.Instance.WP.LiHuiNameBG.fillAmount = 0f;
                        Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(false);
                        Singleton<War_Data>.Instance.WP.LiHui.transform.localScale = Vector3.one;
                        Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(false);
                        MusicManager.instance.playEffect("huangzhong");
                        effect = Instantiate(ResourcesMgr.Get_Prefab("EffectPrefabs/JiNeng/JiNengEffect_5"), MyWuJiang.transform);
                        effect.transform.localPosition = Vector3.zero;
                        // Child 0 of the effect prefab is the part flown to the target; damage
                        // waits for its 0.2 s flight to finish.
                        effect.transform.GetChild(0).DOMove(MB.transform.position, 0.2f).SetEase(Ease.InQuad).OnComplete(() => {
                            MB.chess.transform.DOShakePosition(0.2f,20);
                            Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
                            Destroy(effect,0.1f);
                            var dmgList = myJNC.Value.Split('|');
                            dmgList[1] = dmgList[1].Substring(0, dmgList[1].Length - 1);
                            // The direction is chosen from world positions: the same x means
                            // vertical, and otherwise left or right by x. A target three cells up
                            // gives xiangcha 2, because the loop stops when the next cell is the
                            // target.
                            xiangcha = 0;
                            var btn = MyWuJiang.MB;
                            if (MB.transform.position.x == MyWuJiang.MB.transform.position.x) {
                                if (MB.transform.position.y > MyWuJiang.MB.transform.position.y) {
                                    while (btn.UP != MB) {
                                        xiangcha++;
                                        btn = btn.UP;
                                    }
                                }
                                else {
                                    while (btn.Down != MB) {
                                        xiangcha++;
                                        btn = btn.Down;
                                    }
                                }
                            }
                            else {
                                if (MB.transform.position.x < MyWuJiang.MB.transform.position.x) {
                                    while (btn.Left != MB) {
                                        xiangcha++;
                                        btn = btn.Left; 
                                    }
                                }
                                else {
                                    while (btn.Right != MB) {
                                        xiangcha++;
                                        btn = btn.Right; 
                                    }
                                }
                            }
                           

                            var shanghai = 0;
                            bool isCri = GetJiNengShangHai(out shanghai, MB);
                            Singleton<War_Data>.Instance.WP.TextEffect("-" + shanghai, MB.transform.position,
                                isCri, Color.red);
                            // Damage comes off baseHp, but death is judged by getHP().
                            MB.chess.baseHp -= shanghai;
                            if (MB.chess.getHP() <= 0) {
                                MB.chess.Die(0);
                            }

                            Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                            Singleton<War_Data>.Instance.WP.NowJineng = null;
                            // The coroutine runs on WP, so it is owned by that object rather than
                            // by this skill, whose object is being destroyed.
                            Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
                        });
                    });
                });
            });


                return;
            }

            UIManager.instance.ShowTips("請選擇高亮的敵方棋子作為攻擊目標", 0f, 0f, 0f, true);
        }
    }


    /// <summary>
    /// Moving from start toward end by percent of their distance gives the point on that segment;
    /// 0.5 gives the midpoint.
    /// </summary>
    private Vector3 GetBetweenPoint(Vector3 start, Vector3 end, float percent = 0.5f) {
        Vector3 s_e_dir = (end - start).normalized;
        float s_e_distance = Vector3.Distance(start, end);
        return s_e_dir * (s_e_distance * percent) + start;
    }
}
