using System.Collections.Generic;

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

    public string levelLogId;
    public int liezhuanLevel;
    public int liezhuanId;
    public string liezhuanLogId;
}
