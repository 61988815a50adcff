/*
 * Implements a skill that, once cast, pays its anger cost and cooldown, plays a portrait and name
 * animation, then strikes every opponent piece on the board and heals the caster by a share of the
 * total damage. UseJiNeng parses two percentages from the skill config, runs the tweened intro and
 * ends by calling onJiNengTouch directly. That handler deals damage through GetJiNengShangHai and
 * sends one effect per target flying back to the caster. The first effect's landing applies the
 * heal, tears down the skill UI and starts the next animation. Listeners registered in Awake let
 * the event center drive the touch and give-up paths.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class JiNeng_25 : JiNeng
{
    /// <summary>
    /// Damage multiplier taken from the first field of the config value, e.g. "150%" becomes 1.5.
    /// </summary>
    private float jinengAttack;
    /// <summary>
    /// Fraction of the total damage dealt that is returned to the caster as healing, from the
    /// second config field.
    /// </summary>
    private float jinengAttackBack;

    private bool isRoboting;

    private int RobitIndex;

    private GameObject effect;

    public override void UseJiNeng()

    {
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_Text.text = this.myJNC.Guide;
        Singleton<War_Data>.Instance.Now_Player.ReduceAnger(this.myJNC.Power);
        this.MyWuJiang.AddCd(int.Parse(this.myJNC.CD));
        Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();
        var values = myJNC.Value.Split('|');

        // Each field drops its last character before parsing, so every field must end with one
        // suffix character such as '%'; "80%" gives 80 / 100 = 0.8.
        jinengAttack = float.Parse(values[0].Substring(0, values[0].Length - 1)) / 100f;
        jinengAttackBack = float.Parse(values[1].Substring(0, values[1].Length - 1)) / 100f;
        Singleton<War_Data>.Instance.WP.LiHui.SetAsLastSibling();
        Singleton<War_Data>.Instance.WP.LiHuiImage.sprite =
            ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(MyWuJiang.Icon);
        Singleton<War_Data>.Instance.WP.LiHuiName.text = myJNC.Name;
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);
        Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(true);

        Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor = 1f;
        // The portrait starts at a randomly chosen preset offset and tweens to the origin with an
        // overshoot.
        Singleton<War_Data>.Instance.WP.LiHuiImage.transform.localPosition =
            Singleton<War_Data>.Instance.IconPos[UnityEngine.Random.Range(0, Singleton<War_Data>.Instance.IconPos.Length)];
        Singleton<War_Data>.Instance.WP.LiHuiImage.transform.DOMove(Vector3.zero, 0.4f).SetEase(Ease.OutBack);
        // The nested callbacks put the intro in order: the name bar fills, the name shrinks from
        // double size, a name effect spawns, then after a pause the portrait shrinks away and the
        // skill resolves.
        Singleton<War_Data>.Instance.WP.LiHuiNameBG.DOFillAmount(1, 0.3f).SetDelay(0.3f).OnComplete(() =>
        {
            Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(true);
            Singleton<War_Data>.Instance.WP.LiHuiName.transform.localScale = new Vector3(2, 2, 2);
            Singleton<War_Data>.Instance.WP.LiHuiName.transform.DOScale(1, 0.3f).SetEase(Ease.InQuart)
                .OnComplete(() =>
                {
                    GameObject obj = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNengName"));
                    obj.transform.position = new Vector3(Singleton<War_Data>.Instance.WP.LiHuiName.transform.position
                        .x,
                        Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.y - 2, 0);
                    GameObject.Destroy(obj, 1);
                    Singleton<War_Data>.Instance.WP.LiHui.transform.DOScale(0, 0.2f).SetDelay(0.7f).OnComplete(() =>
                    {
                        Singleton<War_Data>.Instance.WP.LiHuiNameBG.fillAmount = 0;
                        Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(false);
                        Singleton<War_Data>.Instance.WP.LiHui.transform.localScale = Vector3.one;
                        Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(false);
                        // Passing null works because onJiNengTouch ignores its argument and
                        // targets every opponent.
                        this.onJiNengTouch(null);
                    });
                });
        });
    }

    private void Update()
    {
        if (this.jiNengState == JiNengState.Launch)
        {
            // effectFactor was set to 1 when the skill started, so the background effect fades out
            // over about one second while the skill is in the Launch state.
            Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor -= 1f * Time.deltaTime;
        }
    }

    public override void RobotUseJiNeng()
    {
        this.isRoboting = true;
        this.UseJiNeng();
    }

    public override bool RobotCanUse()
    {
        return true;
    }

    public override bool GetJiNengShangHai(out int shanghai, Map_Button MB)
    {
        // Example: baseAttack 200, multiplier 1.5 and finalInjuryFree 0.2 give 200 × 1.5 × 0.8 =
        // 240.
        float AllAttack = (this.MyWuJiang.baseAttack * this.jinengAttack * (1.0f - MB.chess.finalInjuryFree));
        shanghai = (int) Math.Round(AllAttack, 0, MidpointRounding.AwayFromZero);

        // Crit chance is the attacker's rate minus the target's resistance, scaled to a
        // percentage; a result of zero or below is never hit.
        float criticalRate = this.MyWuJiang.criticalStrikeRate - MB.chess.antiStrikeRate;
        criticalRate *= 100;
        int roll = UnityEngine.Random.Range(0, 100);
        // Random.Range with int bounds excludes 100, so roll runs 0 to 99 and a chance of 30 hits on
        // 30 of 100 rolls.
        if (roll <criticalRate )
        {
            // The crit multiplier applies to the unrounded value, so rounding happens once on the
            // final number.
            AllAttack *= this.MyWuJiang.criticalHurtRate;
            shanghai = (int) Math.Round(AllAttack, 0, MidpointRounding.AwayFromZero);
            return true;
        }

        return false;
    }

    private void Awake()
    {
        // Subscribes for the object's lifetime; OnDestroy removes the same handlers so the event
        // center keeps no reference to a destroyed skill.
        EventCenter.AddListener<Map_Button>(eEventType.JINNENG_TOUCH, this.onJiNengTouch);
        EventCenter.AddListener(eEventType.JINNENG_GIVEUP, this.onGiveUp);
    }


    private void OnDestroy()
    {
        EventCenter.RemoveListener<Map_Button>(eEventType.JINNENG_TOUCH, this.onJiNengTouch);
        EventCenter.RemoveListener(eEventType.JINNENG_GIVEUP, this.onGiveUp);
    }

    private void onGiveUp()
    {
        // Cancelling removes the active skill object, clears the shared reference and hides the
        // skill background.
        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
    }

    private void onJiNengTouch(Map_Button MB)
    {
        List<Chess> chessOpponentList = Singleton<War_Data>.Instance.ChessList.FindAll((a) =>
        {
            return a.isOpponent();
        });
        int AllAttack = 0;
        MyWuJiang.transform.SetAsLastSibling();
        for (int i = 0; i < chessOpponentList.Count; i++)
        {
            int damage;
            // Each target gets its own damage and crit roll.
            var isCritical = GetJiNengShangHai(out damage, chessOpponentList[i].MB);
            Singleton<War_Data>.Instance.WP.TextEffect("-" + damage, chessOpponentList[i].MB.transform.position, isCritical,
                Color.red);
            // HP is lowered through baseHp, but death is checked through getHP(), which decides
            // whether Die is called.
            chessOpponentList[i].baseHp -= damage;
            AllAttack += damage;
            if (chessOpponentList[i].getHP() <=0)
            {
                chessOpponentList[i].Die();
            }

            chessOpponentList[i].transform.SetAsLastSibling();
            chessOpponentList[i].transform.DOShakePosition(0.2f, 20, 100, 90, false);
            GameObject eff = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectPrefabs/JiNeng/JiNengEffect_25"),
                Singleton<War_Data>.Instance.WP.transform);
            eff.transform.position = chessOpponentList[i].MB.transform.position + new Vector3(0, 0, -1);
            // Only the first effect's landing finishes the skill, so the heal and UI teardown
            // happen once no matter how many targets were hit.
            if (i == 0)
            {
                MusicManager.instance.playEffect("dongzhuo" );
                eff.transform.DOJump(MyWuJiang.transform.position + new Vector3(0, 0, -1), 5, 1, 2).SetEase(Ease.InQuad).OnComplete(() =>
                {
                    var values = myJNC.Value.Split('|');
                    // AllAttack is captured by the closure and read about two seconds later, after
                    // the loop has finished, so it holds the damage summed over all targets; e.g.
                    // 240 + 260 at 0.3 heals 150.
                    AllAttack = (int) Math.Round(AllAttack * jinengAttackBack, 0, MidpointRounding.AwayFromZero);
                    MyWuJiang.baseHp += AllAttack;
                    // Healing is capped at baseHpMax.
                    if (MyWuJiang.baseHp > MyWuJiang.baseHpMax)
                    {
                        MyWuJiang.baseHp = MyWuJiang.baseHpMax;
                    }

                    Singleton<War_Data>.Instance.WP.TextEffect("+" + AllAttack, MyWuJiang.transform.position, false,
                        Color.green);
                    Destroy(eff, 0.1f);
                    Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
                    Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
                    Singleton<War_Data>.Instance.WP.NowJineng = null;
                    Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
                });
            }
            else
            {
                eff.transform.DOJump(MyWuJiang.transform.position + new Vector3(0, 0, -1), 5, 1, 2).SetEase(
                    Ease.InQuad).OnComplete(() =>
                {
                    Destroy(eff, 0.1f);
                });
            }
        }
    }

    private List<Map_Button> MBList = new List<Map_Button>();
    

    /// <summary>
    /// Returns the point at the given fraction of the way from start to end; start (0,0,0), end
    /// (10,0,0) and 0.5 give (5,0,0).
    /// </summary>
    private Vector3 GetBetweenPoint(Vector3 start, Vector3 end, float percent = 0.5f)
    {
        var dir = (end - start).normalized;
        var dis = Vector3.Distance(start, end);
        return dir * (dis * percent) + start;
    }
}
