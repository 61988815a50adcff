/*
 * Holds one board piece's stats, widgets and buffs, and resolves its attack on the piece at the
 * current player's BeAttack_MapButton in the War_Data singleton. Awake finds the child widgets by
 * child index, and Update copies baseHp into HPText every frame. Attack gets the damage from
 * GetShanHai and subtracts it from the target's baseHp. It then queues an attack animation and,
 * when the target's rounded HP is zero or below, records the kill in KillerDictionary and calls
 * the target's Die. Last, each of the attacker's buffs gets a turn. Die takes the piece off its
 * tile and out of ChessList, tears down its buffs and destroys the object after a short delay.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
public class Chess : MonoBehaviour {

    public Map_Button MB;
    public bool isDie = false;
    public Player myLord = null;
    public Image NPC;
    public Image NPC_Quan;
    public Text NPC_Name;
    public int YuanShiId = 0;
    public string NPC_All_Name;
    public int Camp = 1;
    public int Type = 1;
    public int Quality = 1;
    public GameObject Effect;
    public Talk chessTalk = null;
    public GameObject map_buff;
    public Text HPText;

    public Text CampName;
    public Image CampColor;

    /// <summary>
    /// Buffs carried by this piece: Attack calls AttackChess on each one after the hit, and Die
    /// calls Destroy on each one with the death type.
    /// </summary>
    public List<Buff> BuffList = new List<Buff>();

    /// <summary>
    /// Set only through SetOver, which also draws the piece at half alpha.
    /// </summary>
    public bool isOver = false;

    public float baseAttack = 1;
    public float baseAttackNormal = 1;
    /// <summary>
    /// Current hit points. Attack subtracts damage from this value directly, so it can go negative,
    /// and Update then shows 0.
    /// </summary>
    public float baseHp = 1;
    public float baseHpMax = 1;
    public float baseHpNormal = 1;

    public bool isSoldier = false;

    public bool isJiNengSoldier = false;

    public int curSkillLevel = 1;

    public string guid;

    public int Id;
    public string Name;
    public string SkillIds;
    public string Icon;
    public float criticalStrikeRate;
    public float antiStrikeRate;
    public float continuityHurt;
    public float addAttack;
    public float addHp;
    public float finalInjuryFree;
    public float criticalHurtRate;
    public float endurance;
    public float force;
    public float intelligence;
    public float command;
    public float charm;
    public float speed;
    public float willpower;
    public int conduct;
    public float attackGrowRate;
    public float hpGrowRate;


    public void Talk()
    {
        if (chessTalk != null)
        {
            chessTalk.HaveTalk();
        }
    }

    public JiNengConfig myJiNeng = null;
    /// <summary>
    /// Grows by the CD passed to AddCd.
    /// </summary>
    public float JiNengCDindex = 0;

    /// <summary>
    /// Adds CD to JiNengCDindex. It also counts one use in UseJiNengNum, but only when the current
    /// player is PlayerList[0].
    /// </summary>
    public void AddCd(int CD)
    {
        JiNengCDindex += CD;
        if (Singleton<War_Data>.Instance.Now_Player == Singleton<War_Data>.Instance.PlayerList[0])
        {
            Singleton<War_Data>.Instance.UseJiNengNum += 1;
        }
    }

    /// <summary>
    /// Rounds half away from zero, so 2.5 gives 3 and -0.5 gives -1. Attack tests for death with
    /// this value, so a baseHp of 0.4 rounds to 0 and the piece counts as dead.
    /// </summary>
    public int getHP()
    {
        return (int)Math.Round(baseHp, 0, MidpointRounding.AwayFromZero);
    }

    public int getAttack()
    {
        return (int)Math.Round(baseAttack, 0, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// Extra terms that GetShanHai adds to attack, damage reduction and crit rate. All three are
    /// read from this attacking piece, and Linshi_mianshang is added to the defender's
    /// finalInjuryFree.
    /// </summary>
    public float Linshi_gongji = 0;
    public float Linshi_mianshang = 0;
    public float Linshi_baoji = 0;

    /// <summary>
    /// Works out the damage this piece deals to the current player's BeAttack_MapButton piece and
    /// returns whether it crit. Example: baseAttack 100, DoubleJump 2, continuityHurt 0.1,
    /// Linshi_gongji 0 and defender reduction 0.3 give 100 × 1.2 × 0.7 = 84.
    /// </summary>
    public bool GetShanHai(out int shanghai)
    {
        // The reduction factor has a floor of 0.1. A total reduction of 0.95 therefore scales
        // damage by 0.1, not by 0.05.
        float P_Attack = baseAttack * (1 + Singleton<War_Data>.Instance.Now_Player.DoubleJump * continuityHurt + Linshi_gongji) * Math.Max(0.1f, 1 - (Singleton<War_Data>.Instance.Now_Player.BeAttack_MapButton.chess.finalInjuryFree+Linshi_mianshang));
        int Shanghai = (int)Math.Round(P_Attack, 0, MidpointRounding.AwayFromZero);
        float criticalRate = criticalStrikeRate+ Linshi_baoji - Singleton<War_Data>.Instance.Now_Player.BeAttack_MapButton.chess.antiStrikeRate;
        criticalRate = criticalRate * 100;
        // Rates are fractions scaled to 0–100 and compared with a whole-number roll from 0 to 99.
        // A net rate of 0.25 crits on rolls 0–24, a rate of 0 or less never crits, and a rate of 1
        // or more always crits.
        if (UnityEngine.Random.Range(0, 100) < criticalRate)
        {
            // The crit multiplier is applied to the unrounded value before rounding again, e.g. 84
            // × 1.5 = 126.
            P_Attack *= criticalHurtRate;
            Shanghai = (int)Math.Round(P_Attack, 0, MidpointRounding.AwayFromZero);
            // When the acting piece is the player's DoubleJumpChess, this hit adds to
            // DoubleJumpAttack. For PlayerList[0], the highest running total is also kept in
            // MaxDoubleJumpAttack.
            if (Singleton<War_Data>.Instance.Now_Player.DoubleJumpChess != null&& Singleton<War_Data>.Instance.Now_Player.DoubleJumpChess==Singleton<War_Data>.Instance.Now_Player.Now_MapButton.chess)
            {
                Singleton<War_Data>.Instance.Now_Player.DoubleJumpAttack += Shanghai;
                if(Singleton<War_Data>.Instance.Now_Player == Singleton<War_Data>.Instance.PlayerList[0] && Singleton<War_Data>.Instance.Now_Player .DoubleJumpAttack>= Singleton<War_Data>.Instance.MaxDoubleJumpAttack)
                {
                    Singleton<War_Data>.Instance.MaxDoubleJumpAttack = Singleton<War_Data>.Instance.Now_Player.DoubleJumpAttack;
                }
            }
            shanghai = Shanghai;
            return true;
        }
        else
        {
            // Same bookkeeping as the crit branch, using the damage without the crit multiplier.
            if (Singleton<War_Data>.Instance.Now_Player.DoubleJumpChess != null && Singleton<War_Data>.Instance.Now_Player.DoubleJumpChess == Singleton<War_Data>.Instance.Now_Player.Now_MapButton.chess)
            {
                Singleton<War_Data>.Instance.Now_Player.DoubleJumpAttack += Shanghai;
                if (Singleton<War_Data>.Instance.Now_Player == Singleton<War_Data>.Instance.PlayerList[0] && Singleton<War_Data>.Instance.Now_Player.DoubleJumpAttack >= Singleton<War_Data>.Instance.MaxDoubleJumpAttack)
                {
                    Singleton<War_Data>.Instance.MaxDoubleJumpAttack = Singleton<War_Data>.Instance.Now_Player.DoubleJumpAttack;
                }
            }
            shanghai = Shanghai;
            return false;
        }
    }

    /// <summary>
    /// Returns false only when this piece belongs to the current player; a piece with no lord
    /// counts as an opponent.
    /// </summary>
    public bool isOpponent()
    {
        if (myLord != null && myLord==Singleton<War_Data>.Instance.Now_Player)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// When over is true, the ring, the name and the HP backdrop (HPText's parent Image) are tinted
    /// with the lord's colour at 0.5 alpha; when false, they get the lord's full colour.
    /// </summary>
    public void SetOver(bool over)
    {
        isOver = over;
        if (over)
        {
            Color tmp =myLord.MyColor;
            tmp.a = 0.5f;
            NPC_Quan.color = tmp;
            NPC_Name.color = tmp;
            HPText.transform.parent.GetComponent<Image>().color = tmp;
        }
        else
        {
            NPC_Quan.color = myLord.MyColor;
            NPC_Name.color = myLord.MyColor;
            HPText.transform.parent.GetComponent<Image>().color = myLord.MyColor;
        }
    }

    /// <summary>
    /// Child order fixes the wiring: 0 is NPC_Quan, 1 is NPC_Name, 2 is map_buff, the first child
    /// of 3 is HPText, 4 is BuffKuang and 5 is CampColor. Reordering the prefab's children changes
    /// what each field gets.
    /// </summary>
    void Awake()
    {
        NPC = GetComponent<Image>();
        NPC_Quan = NPC.transform.GetChild(0).GetComponent<Image>();
        NPC_Name = NPC.transform.GetChild(1).GetComponent<Text>();
        map_buff = NPC.transform.GetChild(2).gameObject;
        HPText = NPC.transform.GetChild(3).GetChild(0).GetComponent<Text>();
        BuffKuang = NPC.transform.GetChild(4).transform;
        CampColor = NPC.transform.GetChild(5).GetComponent<Image>();
    }

    /// <summary>
    /// This piece is the attacker, and the target must be the piece on
    /// Now_Player.BeAttack_MapButton.
    /// </summary>
    public void Attack()
    {
        int Shanghai = 0;
        bool Crit = GetShanHai(out Shanghai);
        Singleton<War_Data>.Instance.Now_Player.BeAttack_MapButton.chess.baseHp -= Shanghai;
        // No floating damage text in Story mode.
        if (Singleton<War_Data>.Instance.gameType != GameType.Story)
        {
            Singleton<War_Data>.Instance.WP.TextEffect("-" + Shanghai, Singleton<War_Data>.Instance.Now_Player.BeAttack_MapButton.transform.position, Crit, Color.red);
        }
        // The target Id is saved before any Die call so that the buffs below still receive it.
        int EndId = Singleton<War_Data>.Instance.Now_Player.BeAttack_MapButton.chess.Id;
        AnimationData myAT = new AnimationData();
        myAT.AT = AnimationType.Attack;
        myAT.waitingtime = 0f;
        myAT.handleChess = Singleton<War_Data>.Instance.Now_Player.BeAttack_MapButton.chess;
        myAT.handleTo = Singleton<War_Data>.Instance.Now_Player.BeAttack_MapButton.chess.transform.position;

        Singleton<War_Data>.Instance.AnimationDataList.Add(myAT);
        //死亡
        if (Singleton<War_Data>.Instance.Now_Player.BeAttack_MapButton.chess.getHP() <= 0)
        {
            // KillerDictionary maps killer Id to a map of victim Id to count. The inner map is
            // created on the first kill, so Id 3 killing Id 7 for the first time stores {3: {7:
            // 1}}.
            if (Singleton<War_Data>.Instance.KillerDictionary.ContainsKey(this.Id))
            {
                if (Singleton<War_Data>.Instance.KillerDictionary[this.Id].ContainsKey(Singleton<War_Data>.Instance.Now_Player.BeAttack_MapButton.chess.Id))
                {
                    Singleton<War_Data>.Instance.KillerDictionary[this.Id][Singleton<War_Data>.Instance.Now_Player.BeAttack_MapButton.chess.Id] += 1;
                }
                else
                {
                    Singleton<War_Data>.Instance.KillerDictionary[this.Id].Add(Singleton<War_Data>.Instance.Now_Player.BeAttack_MapButton.chess.Id, 1);
                }
            }
            else
            {
                Dictionary<int, int> tmpDic = new Dictionary<int, int>();
                tmpDic.Add(Singleton<War_Data>.Instance.Now_Player.BeAttack_MapButton.chess.Id, 1);
                Singleton<War_Data>.Instance.KillerDictionary.Add(this.Id, tmpDic);
            }
            if (Singleton<War_Data>.Instance.gameType != GameType.Story && Singleton<War_Data>.Instance.Now_Player == Singleton<War_Data>.Instance.PlayerList[0] && isSoldier)
            {
                // The array is indexed by Id - 1, so a soldier with Id 1 uses slot 0.
                Singleton<War_Data>.Instance.SoldierKill[this.Id - 1]++;
            }
            Singleton<War_Data>.Instance.Now_Player.BeAttack_MapButton.chess.Die(0);
        }

        // Buffs run after death handling and get the saved target Id.
        for (int i = 0; i < BuffList.Count; i++)
        {
            BuffList[i].AttackChess(EndId);
        }
    }
    public Transform BuffKuang;
    /// <summary>
    /// Taking the piece off its tile, off QiXiMapButton when that is its tile, and out of ChessList
    /// stops win and loss checks from counting it. The death effect lasts 2 seconds and the piece
    /// object goes after 1 second.
    /// </summary>
    public void Die(int DieType = 0)
    {
        isDie = true;
        if (MB != null)
        {
            if (Singleton<War_Data>.Instance.QiXiMapButton != null && Singleton<War_Data>.Instance.QiXiMapButton==MB)
            {
                Singleton<War_Data>.Instance.QiXiMapButton = null;
            }
            MB.chess = null;
        }
        Singleton<War_Data>.Instance.ChessList.Remove(this);
        for (int i = 0; i < BuffList.Count; i++)
        {
            BuffList[i].Destroy(DieType);
        }
        GameObject BAO = GameObject.Instantiate(ResourcesMgr.Get_Prefab("EffectPrefabs/Die"));
        BAO.transform.position = new Vector3(transform.position.x, transform.position.y,0);
        Destroy(BAO, 2);
        Destroy(gameObject,1);     
    }

    void Update()
    {
        // Shows 0 rather than a negative number once HP reaches zero or below.
        if (baseHp <= 0)
        {
            HPText.text = "0";
            return;
        }
        HPText.text = Math.Round(baseHp, 0, MidpointRounding.AwayFromZero).ToString();
    }
}
