/*
 * Runs a heal skill on one friendly piece. UseJiNeng opens the overlay, raises friendly pieces and
 * reads the heal ratio ADDHP. The robot path reads the same ratio in RobotCanUse and picks the
 * most injured friend by itself. A touch on a friendly piece in the Select state pays the cost,
 * switches to Launch and plays the portrait animation. The animation's final callback adds the
 * caster's attack times ADDHP to the target's HP, capped at its maximum, and starts Show, which
 * tears the skill down half a second later. CreateChess builds and registers a soldier piece from
 * SoldierData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Random = UnityEngine.Random;

public class JiNeng_7 : JiNeng
{
    /// <summary>
    /// Heal ratio: the HP restored is the caster's baseAttack multiplied by this value.
    /// </summary>
    private float ADDHP;
    private List<GameObject> NoChessList = new List<GameObject>();
    private int selectType;
    private bool isRoboting;
    private int RobitIndex;
    private GameObject effect;
    bool isFirst;
    Chess MoveHow;
    public override void UseJiNeng()
    {
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_Text.text = myJNC.Guide;
        Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();
        // Only friendly pieces are raised above the background, matching the check in
        // onJiNengTouch.
        List<Chess> friends = Singleton<War_Data>.Instance.ChessList.FindAll(a => !a.isOpponent());
        for (int i = 0; i < friends.Count; i++)
        {
            friends[i].transform.SetAsLastSibling();
        }
        // The last character of Value is dropped and the rest is read as a percentage. For
        // example, "25" followed by one more character gives 0.25. float.Parse throws on text it
        // cannot read.
        ADDHP = float.Parse(myJNC.Value.Substring(0, myJNC.Value.Length - 1)) / 100f;
    }
    private void Update()
    {
        // effectFactor starts at 1 when the heal launches and drops by 1 per second while the
        // state is Launch.
        if (jiNengState == JiNengState.Launch)
        {
            Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor -= 1f * Time.deltaTime;
        }
    }
    /// <summary>
    /// Chooses a target by itself and passes that cell to onJiNengTouch, so the same state check
    /// and cost apply as for a player touch.
    /// </summary>
    public override void RobotUseJiNeng()
    {
        isRoboting = true;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
        Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);

        List<Chess> friends = Singleton<War_Data>.Instance.ChessList.FindAll(a => !a.isOpponent());
        // Chooses the friendly piece missing the most HP. Ties go to the earliest one. An empty
        // list throws at friends[0].
        float addHP =  friends[0].baseHpMax - friends[0].baseHp;
        int index = 0;
        for (int i = 1; i < friends.Count; i++)
        {
            float newaddHP = friends[i].baseHpMax - friends[i].baseHp;
            if (newaddHP > addHP)
            {
                addHP = newaddHP;
                index = i;
            }
        }
        onJiNengTouch(friends[index].MB);
        
    }
    /// <summary>
    /// Must run before RobotUseJiNeng, because outside this path only UseJiNeng sets ADDHP.
    /// </summary>
    public override bool RobotCanUse()
    {
        ADDHP = float.Parse(myJNC.Value.Substring(0,myJNC.Value.Length-1)) / 100f;
        return true;
    }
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
        // Giving up is ignored once the heal has launched. Before that, it destroys the skill
        // object and hides the overlay, and it resumes ShowAni only when isFirst is set.
        if (jiNengState != JiNengState.Select)
        {
            return;
        }
        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
        if (isFirst)
        {
            Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
        }
    }
    private void onJiNengTouch(Map_Button MB)
    {
        Debug.Log("发动！！！！");
        if (jiNengState == JiNengState.Select)
        {
            // Only a friendly piece is accepted. Anger and cooldown are paid immediately and the
            // state moves to Launch, so later touches are ignored.
            if (MB.HaveChess() && !MB.chess.isOpponent())
            {
                Singleton<War_Data>.Instance.Now_Player.ReduceAnger(myJNC.Power);
                MyWuJiang.AddCd(int.Parse(myJNC.CD));

                jiNengState = JiNengState.Launch;
                Singleton<War_Data>.Instance.WP.JiNengBG.transform.SetAsLastSibling();

                Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(true);
                Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);

                Singleton<War_Data>.Instance.WP.LiHui.SetAsLastSibling();
                Singleton<War_Data>.Instance.WP.LiHuiImage.sprite = ResourcesMgr.GetInstance().getLiHuiBigSpriteByAb(MyWuJiang.Icon);
                Singleton<War_Data>.Instance.WP.LiHuiName.text = myJNC.Name;
                Singleton<War_Data>.Instance.WP.JiNengBG_AllSelect.SetActive(false);
                Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(true);
                Singleton<War_Data>.Instance.WP.LiHuiBG.effectFactor = 1f;
                // The portrait starts at a random entry of IconPos and slides to the origin over
                // 0.4 s.
                Singleton<War_Data>.Instance.WP.LiHuiImage.transform.localPosition = Singleton<War_Data>.Instance.IconPos[Random.Range(0, Singleton<War_Data>.Instance.IconPos.Length)];
                Singleton<War_Data>.Instance.WP.LiHuiImage.transform.DOMove(Vector3.zero, 0.4f).SetEase(Ease.OutBack);
                Singleton<War_Data>.Instance.WP.LiHuiNameBG.DOFillAmount(1, 0.3f).SetDelay(0.3f).OnComplete(() => {
                    Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(true);
                    Singleton<War_Data>.Instance.WP.LiHuiName.transform.localScale = new Vector3(2, 2, 2);
                    Singleton<War_Data>.Instance.WP.LiHuiName.transform.DOScale(1, 0.3f).SetEase(Ease.InQuart).OnComplete(() => {
                        GameObject nameEffect = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNengName"));
                        nameEffect.transform.position = new Vector3(Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.x, Singleton<War_Data>.Instance.WP.LiHuiName.transform.position.y - 2, 0);
                        Destroy(nameEffect,1);
                        Singleton<War_Data>.Instance.WP.LiHui.transform.DOScale(0, 0.2f).SetDelay(0.7f).OnComplete(() => {
                            Singleton<War_Data>.Instance.WP.LiHuiNameBG.fillAmount = 0;
                            Singleton<War_Data>.Instance.WP.LiHuiName.gameObject.SetActive(false);
                            Singleton<War_Data>.Instance.WP.LiHui.transform.localScale = Vector3.one;
                            Singleton<War_Data>.Instance.WP.LiHui.gameObject.SetActive(false);

                            // The target is raised only after the portrait closes, so the heal
                            // effect and text show on top of it.
                            MB.chess.transform.SetAsLastSibling();

                            MusicManager.instance.playEffect("liubei");
                            effect = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectOther/JiNeng7"));
                            effect.transform.position = new Vector3(MB.transform.position.x, MB.transform.position.y, 0);

                            // Example: baseAttack 150 and ADDHP 0.25 add 37.5 HP, so a piece at
                            // 980 of 1000 HP is capped at 1000.
                            MB.chess.baseHp += MyWuJiang.baseAttack * ADDHP;
                            if (MB.chess.baseHp > MB.chess.baseHpMax)
                            {
                                MB.chess.baseHp = MB.chess.baseHpMax;
                            }
                            // The floating text shows the uncapped amount, rounded half away from
                            // zero. The example above reads +38 even though only 20 HP was
                            // restored.
                            Singleton<War_Data>.Instance.WP.TextEffect("+" + (int)System.Math.Round(MyWuJiang.baseAttack * ADDHP,0,MidpointRounding.AwayFromZero), MB.transform.position, false, Color.green);

                            StartCoroutine(Show());
                        });
                    });
                });
            }
            else
            {
                UIFrameWork.UIManager.instance.ShowTips("請己方棋子");
            }

        }
    }
    /// <summary>
    /// Keeps the heal effect on screen for 0.5 s, then destroys it and the skill object, hides the
    /// overlay and resumes ShowAni.
    /// </summary>
    IEnumerator Show()
    {
        yield return new WaitForSeconds(0.5f);
        Destroy(effect);
        Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        Singleton<War_Data>.Instance.WP.JiNengBG.SetActive(false);
        Singleton<War_Data>.Instance.WP.StartCoroutine(Singleton<War_Data>.Instance.WP.ShowAni());
    }
    /// <summary>
    /// Builds a soldier piece for Chess_Id, colours it with the owner's colour, links it and MB to
    /// each other, places it on MB and adds it to ChessList. Attack and HP are scaled by their
    /// bonuses: baseAttack 100 with addAttack 0.2 gives 120. Max HP starts equal to the scaled HP,
    /// and the unscaled values are kept in the Normal fields.
    /// </summary>
    private Chess CreateChess(int Chess_Id, Map_Button MB, Player P)
    {
        SoldierData SD = Singleton<War_Data>.Instance.ISoldierList.Find(delegate (SoldierData a) {
            return a.Id == Chess_Id;
        });
        // The prefab is loaded from Resources and parented under StoryPlay, and the Chess
        // component is added at runtime.
        Chess newObj = GameObject.Instantiate(Resources.Load<GameObject>("Map/Chess"), Singleton<War_Data>.Instance.WP.StoryPlay.transform).AddComponent<Chess>();
        newObj.isSoldier = true;
        newObj.isJiNengSoldier = true;
        newObj.guid = War_Data.GuidTo16String();

        Debug.Log(newObj.guid);

        newObj.Id = Chess_Id;
        newObj.myLord = P;
        newObj.NPC_Name.text = SD.name;
        newObj.NPC_Name.fontSize = 25;
        newObj.NPC_All_Name = SD.name;
        newObj.NPC_Quan.color = P.MyColor;
        newObj.NPC_Name.color = P.MyColor;
        newObj.HPText.transform.parent.GetComponent<Image>().color = P.MyColor;
        MB.chess = newObj;
        newObj.MB = MB;
        newObj.transform.position = MB.transform.position;
        newObj.Camp = SD.camp;
        newObj.Type = SD.Id;
        newObj.Quality = SD.quality;
        newObj.SkillIds = SD.skillIds;
        newObj.Icon = SD.icon;
        newObj.baseAttack = SD.baseAttack * (1 + SD.addAttack);
        newObj.baseAttackNormal = SD.baseAttack;
        newObj.baseHp = SD.baseHp * (1 + SD.addHp);
        newObj.baseHpMax = newObj.baseHp;
        newObj.baseHpNormal = SD.baseHp;
        newObj.criticalStrikeRate = SD.criticalStrikeRate;
        newObj.antiStrikeRate = SD.antiStrikeRate;
        newObj.continuityHurt = SD.continuityHurt;
        newObj.addAttack = SD.addAttack;
        newObj.addHp = SD.addHp;
        newObj.finalInjuryFree = SD.finalInjuryFree;
        newObj.criticalHurtRate = SD.criticalHurtRate;
        newObj.HPText.transform.parent.gameObject.SetActive(true);
        Singleton<War_Data>.Instance.ChessList.Add(newObj);
        return newObj;
    }
    /// <summary>
    /// Returns the point that lies percent of the way from start to end. For example, (0,0,0) to
    /// (4,0,0) at 0.5 gives (2,0,0), and equal points give start.
    /// </summary>
    private Vector3 GetBetweenPoint(Vector3 start, Vector3 end, float percent = 0.5f)
    {
        var vector = (end - start).normalized;
        var distance = Vector3.Distance(start, end);
        return vector * (distance * percent) + start;
    }

}
