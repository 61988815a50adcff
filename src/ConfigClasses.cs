// Config table rows. Each class reads StreamingAssets/<class name>.csv; field names are the CSV
// headers and Id is the key.

public class ChessConfig : ConfigData
{
    public int Id;
    public string Name;      // "short name|full name"
    public string Icon;
    public string Color;     // "#rrggbb"
    public string Value;     // value buffs, "N:params|N:params"
    public string Describe2; // "title|info"
    public string Type;      // type buff: "0", "2".."5" (TypeBuffFactory), "1" none
    public float Attack;
    public float Hp;
}

public class HeroConfig : ConfigData
{
    public int Id;
    public string name;
    public string icon;
    public int camp;
    public int Head;         // player level that unlocks this head portrait
    public float baseAttack; // biography battle stats
    public float baseHp;
    public float criticalStrikeRate;
    public float antiStrikeRate;
    public float continuityHurt;
    public float criticalHurtRate;
    public string skillIds;  // JiNengConfig Id of the general's skill
}

/// <summary>
/// Shards needed to upgrade a hero from the level in Id, by quality (carNum1..carNum5).
/// </summary>
public class HeroXiaoHaoConfig : ConfigData
{
    public int Id;
    public int carNum1;
    public int carNum2;
    public int carNum3;
    public int carNum4;
    public int carNum5;
}

public class JiNengConfig : ConfigData
{
    public int Id;
    public int Type;         // 1..25 picks JiNeng_N, 1001..1004 soldier passives
    public string Name;
    public string Info;
    public string Value;     // '|' list
    public string CD;
    public int Power;
    public string Guide;
}

public class LanguageConfig : ConfigData
{
    public int Id;
    public string Chinese;
    public string English;
    public string Japanese;
}

public class LieZhuanConfig : ConfigData
{
    public int Id;
    public string Name;
    public string Icon;
    public int ChapterId;
    public int Level;
    public int Difficulty;
    public string Spend;
    public string Hero;      // tiles of the line-up generals in order, "tile|tile|..."
    public string Enemy;     // the robot's pieces, "tile:LieZhuanSoldierConfig Id|..."
}

public class LieZhuanIconConfig : ConfigData
{
    public int Id;
    public string Icon;
    public float Width;
    public float Height;
    public float Pos2;
}

public class LieZhuanSoldierConfig : ConfigData
{
    public int Id;
    public string Name;
    public float baseAttack;
    public float baseHp;
    public float criticalStrikeRate;
    public float antiStrikeRate;
    public float continuityHurt;
    public float criticalHurtRate;
    public string skillIds;
    public int isSoldier;    // 1 soldier, 0 general (a general needs a skill 1..25)
    public int camp;         // 1..4
}

namespace buff
{
    public class MapConfig : ConfigData
    {
        public int Id;
        public string Info;
    }
}

public class NewbieConfig : ConfigData
{
    public int Id;
    public string node;      // guide the step belongs to, e.g. "LieZhuan"
    public int Type;
    public string Place;     // Map_Button Id for a placing step
    public string Name;
    public string Info;
    public string Music;
}

public class OutputConfig : ConfigData
{
    public int Id;
    public string Name;
}

/// <summary>
/// One story level. Map_Type, Map, Chess, MapBuff, Step, ThreeStar, Talk and FinishTalk describe
/// the board and are read by the battle screen (War_Panel.Story.cs gives their formats).
/// </summary>
public class SectionConfig : ConfigData
{
    public int Id;
    public int ChapterId;
    public int Level;
    public int Difficulty;
    public string Name;
    public string ConditionFinish;
    public string StoryCondition;
    public int Map_Type;
    public string Map;
    public string Chess;
    public string MapBuff;
    public int Step;
    public string ThreeStar;
    public string Talk;
    public string FinishTalk;
}

/// <summary>
/// One line of a story talk: who speaks (Name, Icon) and what is said (Info).
/// </summary>
public class TalkConfig : ConfigData
{
    public int Id;
    public string Name;
    public string Icon;
    public string Info;
}
