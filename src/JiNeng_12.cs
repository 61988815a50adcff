/*
 * Implements a skill that damages one chosen enemy piece and every other enemy piece of the same
 * camp. UseJiNeng (player) or RobotCanUse (AI) parses the two damage ratios. A JINNENG_TOUCH
 * event, or RobotUseJiNeng calling directly, then reaches onJiNengTouch. While the state is
 * Select, that handler spends anger, adds cooldown, switches to Launch and plays a portrait tween
 * chain; the chain's last callback applies the damage and starts over(). One second later, over()
 * removes the current skill object and the background, while Update fades the portrait background
 * throughout Launch.
 */
using DG.Tweening; 
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
 
public class JiNeng_12 : JiNeng
{
    private float shanghaibili1;
    private float shanghaibili2;
    private GameObject effect;
    private bool isFirst;
    private Chess MoveHow;

    public override void UseJiNeng()
    {            
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_Text.text = myJNC.Guide;
        Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();

        // Enemy pieces are moved after the just-raised background in the sibling order, so they
        // are drawn on top of it.
        List<Chess> opponents = Singleton<War_Data>.Instance.ChessList.FindAll(a => a.isOpponent());
        for (int i=0;i< opponents.Count;i++)
        {
            opponents[i].transform.SetAsLastSibling();
        }
        string[] vs = myJNC.Value.Split('|');
        // Value holds two '|'-separated fields, each with its last character dropped before
        // parsing; for example "150%|60%" gives 1.5 for the chosen target and 0.6 for its camp
        // mates.
        shanghaibili1 = float.Parse(vs[0].Substring(0, vs[0].Length - 1)) / 100;
        shanghaibili2 = float.Parse(vs[1].Substring(0, vs[1].Length - 1)) / 100;
    }
    private void Update()
    {
        if (jiNengState == JiNengState.Launch)
        {
            // effectFactor is set to 1 at launch and drops by 1 per second for as long as Launch
            // lasts; nothing here clamps it.
            Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor -= 1 * Time.deltaTime;
        }
    }
    private bool isRoboting;
    private int RobitIndex;
    public override void RobotUseJiNeng()
    {
        isRoboting = true;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);
                                                 //判断选择单位 的提示显示阵营中兵最多的
                                                 List<Chess> opponents = Singleton<War_Data>.Instance.ChessList.FindAll(a => a.isOpponent());
                                                 // Camps are indexed as Camp - 1, so only camps 1 to
                                                 // 4 fit; any other camp value throws
                                                 // IndexOutOfRangeException.
                                                 int[] campCounts = new int[4];
                                                 for (int i = 0; i < opponents.Count; i++)
                                                 {
                                                     campCounts[opponents[i].Camp - 1]++;
                                                 }
                                                 int max = campCounts[0];
                                                 int index = 0;
                                                 // The strict > keeps the lowest camp on ties; counts
                                                 // {2, 3, 3, 0} pick index 1, which is camp 2.
                                                 for (int i = 1; i < campCounts.Length; i++)
                                                 {
                                                     if (campCounts[i] > max)
                                                     {
                                                         max = campCounts[i];
                                                         index = i;
                                                     }
                                                 }
                                                 // If no enemy is on the board, every count is zero,
                                                 // camp 1 is picked, this list is empty and
                                                 // opponents[index2] throws.
                                                 opponents = Singleton<War_Data>.Instance.ChessList.FindAll(a => a.isOpponent() &&(a.Camp == index+1));
                                                 int index2 = UnityEngine.Random.Range(0, opponents.Count);
                                                 // The AI goes through the same handler as a player
                                                 // touch, so it only acts while jiNengState is
                                                 // Select.
                                                 onJiNengTouch(opponents[index2].MB);
                                           
    }
    public override bool RobotCanUse()
    {
        // The robot path does not call UseJiNeng, so the ratios are parsed here; it always reports
        // the skill as usable.
        string[] vs = myJNC.Value.Split('|');
        shanghaibili1 = float.Parse(vs[0].Substring(0, vs[0].Length - 1)) / 100;
        shanghaibili2 = float.Parse(vs[1].Substring(0, vs[1].Length - 1)) / 100;
        return true;
    }
    
    List<GameObject> NoChessList = new List<GameObject>();


    void Awake()
    {
        // Every live instance hears every touch and give-up event until OnDestroy removes it; the
        // jiNengState checks decide whether this instance reacts.
        EventCenter.AddListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
        EventCenter.AddListener(eEventType.JINNENG_GIVEUP, onGiveUp);
    }

    void OnDestroy()
    {
        EventCenter.RemoveListener<Map_Button>(eEventType.JINNENG_TOUCH, onJiNengTouch);
        EventCenter.RemoveListener(eEventType.JINNENG_GIVEUP, onGiveUp);
    }

    void onGiveUp()
    {
        // Giving up is only possible before a target is accepted; once in Launch, over() does the
        // teardown instead.
        if (jiNengState != JiNengState.Select)
            return;

        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
        if (isFirst)
            Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
    }

    void onJiNengTouch(Map_Button MB)
    {
        Debug.Log("发动！！！！");
        if (jiNengState == JiNengState.Select)
        {
            // Only a cell holding an enemy piece is accepted; any other cell just shows a tip and
            // keeps the Select state.
            if (MB.HaveChess() && MB.chess.isOpponent())
            {
                Singleton<War_Data>.Instance.Now_Player.ReduceAnger(myJNC.Power);
                MyWuJiang.AddCd(int.Parse(myJNC.CD));
                // Switching to Launch before the animation starts makes later touches fall through
                // the Select check, so the cost cannot be paid twice.
                jiNengState = JiNengState.Launch;
                Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();
                Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);
                //发动时候 显示立绘
                Singleton<War_Data>.Instance.WP.LiHui.SetAsLastSibling();
                Singleton<War_Data>.Instance.WP.LiHuiImage.sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(MyWuJiang.Icon);
                Singleton<War_Data>.Instance.WP.LiHuiName.text = myJNC.Name;
                Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(true);
                Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor = 1;
                // The portrait starts at a random preset position and tweens to the world origin
                // with an OutBack overshoot.
                Singleton<War_Data>.Instance.WP.LiHuiImage.transform.localPosition = Singleton<War_Data>.Instance.IconPos[UnityEngine.Random.Range(0, Singleton<War_Data>.Instance.IconPos.Length)];
                Singleton<War_Data>.Instance.WP.LiHuiImage.transform.DOMove(Vector3.zero, 0.4f).SetEase(Ease.OutBack);
                // Timeline: the name bar fills over 0.3 s after a 0.3 s delay, the name scales
                // from 2 to 1 over 0.3 s, and the portrait shrinks after 0.7 s over 0.2 s; damage
                // is only applied in that last callback, about 1.8 s after launch.
                Singleton<War_Data>.Instance.WP.LiHuiNameBG.DOFillAmount(1, 0.3f).SetDelay(0.3f).OnComplete(() =>
                {
                    Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(true);
                    Singleton<War_Data>.Instance.WP.LiHuiName.transform.localScale = new Vector3(2, 2, 2);
                    Singleton<War_Data>.Instance.WP.LiHuiName.transform.DOScale(1, 0.3f).SetEase(Ease.InQuart).OnComplete(() =>
                    {
                        GameObject p = GameObject.Instantiate<GameObject>(ResourcesMgr.Get_Prefab("EffectOther/JiNengName"));
                        p.transform.position = new Vector3(Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.x, Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.y - 2, 0);
                        GameObject.Destroy(p, 1f);
                        Singleton<War_Data>.Instance.WP.LiHui.transform.DOScale(0, 0.2f).SetDelay(0.7f).OnComplete(() =>
                        {
                            Singleton<War_Data>.Instance.WP.LiHuiNameBG.fillAmount = 0;
                            Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(false);
                            Singleton<War_Data>.Instance.WP.LiHui.transform.localScale = Vector3.one;
                            Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(false);
			//----------------------------发动技能------------------------------------------
			List<Chess> sameCamp = Singleton<War_Data>.Instance.ChessList.FindAll(a => a.isOpponent() && a != MB.chess&&a.Camp==MB.chess.Camp);
			//输出类技能
			MB.chess.transform.SetAsLastSibling();
			// The effect is parented to the target at a local offset of -20 in y and destroyed
			// after 1.8 s. The camp-mate list above is built before any damage, so a dying target
			// does not change it.
			GameObject particle1 = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectPrefabs/JiNeng/JiNengEffect_12"),MB.chess.transform);
			particle1.transform.localPosition = new Vector3(0, -20, 0);
			GameObject.Destroy(particle1, 1.8f);
			int total = 0;
			// The chosen target uses shanghaibili1. Damage is taken from baseHp, while death is
			// judged on getHP().
			bool iscrit = GetJiNengShangHai(out total, MB, shanghaibili1);
			Singleton<War_Data>.Instance.WP.TextEffect("-" + total, MB.transform.position, iscrit, Color.red);
			MB.chess.baseHp -= total;
			if (MB.chess.getHP() <= 0)
			{
			    MB.chess.Die(0);
			}
			// Each camp mate rolls its own critical hit and takes shanghaibili2; total is reset so
			// every entry gets a fresh result.
			for (int i=0;i< sameCamp.Count;i++)
			{
			                sameCamp[i].transform.SetAsLastSibling();
					GameObject particle = GameObject.Instantiate(ResourcesMgr.Get_Prefab(
					    "EffectPrefabs/JiNeng/JiNengEffect_12"), sameCamp[i].transform);
					particle.transform.localPosition = new Vector3(0, -20, 0);
					GameObject.Destroy(particle, 1.8f);
				    total = 0;
                                    iscrit = GetJiNengShangHai(out total, sameCamp[i].MB, shanghaibili2);
                                    Singleton<War_Data>.Instance.WP.TextEffect("-" + total, sameCamp[i].transform.position, iscrit, Color.red);
				    sameCamp[i].baseHp -= total;
				    if (sameCamp[i].getHP() <= 0)
				    {
					sameCamp[i].Die(0);
				    }
			}

			//----------------------------发动技能------------------------------------------                            
			StartCoroutine(over());
		      });

                    });
                });
            }
            else
            {
                UIFrameWork.UIManager.instance.ShowTips("請選敵方單位釋放技能", 0, 0, 0, true);
            }
        }
    }

    IEnumerator over()
    {
        // The one-second wait lets the hit effects and damage text play before the skill object
        // and background go.
        yield return new WaitForSeconds(1f);
        Destroy(effect);
        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
        Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
    }


    /// <summary>
    /// Damage is baseAttack × ratio × (1 − finalInjuryFree), rounded half away from zero; for
    /// example 100 × 1.5 × (1 − 0.2) = 120. The crit chance in percent is (criticalStrikeRate −
    /// antiStrikeRate) × 100, tested against an integer from 0 to 99, so rates of 0.3 and 0.1 give
    /// 20, and rolls 0–19 crit. A chance of 0 or less never crits, and 100 or more always crits. On
    /// a crit the unrounded damage is multiplied by criticalHurtRate and rounded again; 120 × 1.5
    /// gives 180. The return value reports the crit.
    /// </summary>
    public bool GetJiNengShangHai(out int shanghai, Map_Button MB,float jinengAttack)
    {
        float damage = MyWuJiang.baseAttack * jinengAttack * (1f - MB.chess.finalInjuryFree);
        shanghai = (int)Math.Round(damage, 0, MidpointRounding.AwayFromZero);
        float criticalRate = MyWuJiang.criticalStrikeRate - MB.chess.antiStrikeRate;
        criticalRate *= 100;
        if (UnityEngine.Random.Range(0, 100) < criticalRate)
        {
            damage *= MyWuJiang.criticalHurtRate;
            shanghai = (int)Math.Round(damage, 0, MidpointRounding.AwayFromZero);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Returns the point that lies percent of the way from start to end; if start equals end,
    /// normalized is zero and start is returned.
    /// </summary>
    Vector3 GetBetweenPoint(Vector3 start, Vector3 end, float percent = 0.5f)
    {
        Vector3 forward = (end - start).normalized;
        float d = Vector3.Distance(start, end);
        return forward * (d * percent) + start;
    }
  }
