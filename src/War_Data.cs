using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Battle and line-up state shared by the screens; reached as Singleton&lt;War_Data&gt;.Instance and
/// War_Data.Instance.
/// </summary>
public class War_Data : Singleton<War_Data>
{
    /// <summary>Hero id per line-up slot: 0 empty, -1 locked.</summary>
    public List<int> ShangZhenIndex = new List<int> { 0, 0, 0, 0, 0, 0 };
    /// <summary>The generals on the line-up.</summary>
    public List<HeroData> ShangZhenList = new List<HeroData>();
    /// <summary>The generals the player owns.</summary>
    public List<HeroData> IHaveList = new List<HeroData>();
    public List<SoldierData> ISoldierList = new List<SoldierData>();
    public List<int> PKTestAll = new List<int>();

    // ---- Battle ----
    public War_Panel WP;
    public GameType gameType;
    public SectionConfig Now_Section_Data;
    public List<Player> PlayerList = new List<Player>();
    public int PlayerIndex;
    public Player Now_Player;
    /// <summary>Every grid cell, indexed by row * width + column (width 9 for Map_Type 2, else 7).</summary>
    public List<Map_Button> Map_ButtonList = new List<Map_Button>();
    public List<Chess> ChessList = new List<Chess>();
    /// <summary>The queue ShowAni plays.</summary>
    public List<AnimationData> AnimationDataList = new List<AnimationData>();
    public List<Condition> ConditionList = new List<Condition>();
    public List<StoryCondition> StoryConditionList = new List<StoryCondition>();
    public List<Buff> GlobalBuff = new List<Buff>();
    /// <summary>Killer piece Id → victim piece Id → kills.</summary>
    public Dictionary<int, Dictionary<int, int>> KillerDictionary = new Dictionary<int, Dictionary<int, int>>();
    /// <summary>Piece Id → moves.</summary>
    public Dictionary<int, int> MoveDictionary = new Dictionary<int, int>();
    public List<Map_Button> MapAttackList = new List<Map_Button>();
    public Map_Button QiXiMapButton;
    public bool MapLock;
    public int NowStep;
    public int NowStepMax;
    /// <summary>Steps left above ThreeStar[0] give 2 stars, above ThreeStar[1] 3 stars.</summary>
    public int[] ThreeStar = new int[2];
    public int MaxAnger;
    public int JumpAnger;
    public int JumpCampAnger;
    public int MaxSoldier;
    public int MaxDoubleJump;
    public int MaxDoubleJumpAttack;
    public int UseJiNengNum;
    public int[] SoldierKill;
    public List<TalkConfig> TCL = new List<TalkConfig>();
    public int TCL_index;
    /// <summary>Where a portrait cut-in starts.</summary>
    public Vector3[] IconPos;
    public Vector3 SoldierChessPos;
    /// <summary>0: 7×7 board, 2: 9×9.</summary>
    public int Map_Type;
    /// <summary>Map_Type → kind of each cell; 3 is no cell.</summary>
    public Dictionary<int, int[]> Map_Data_ByType = new Dictionary<int, int[]>();
    public float LevelGameTime;
    public string endStatus = "";
    public string solveProcess = "";

    public string levelLogId;
    public int liezhuanLevel;
    public int liezhuanId;
    public string liezhuanLogId;

    /// <summary>A new piece's guid: 16 hex digits.</summary>
    public static string GuidTo16String()
    {
        return BitConverter.ToInt64(Guid.NewGuid().ToByteArray(), 0).ToString("x16");
    }
}
