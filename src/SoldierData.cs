/*
 * Holds one recruitable soldier kind read from a server JSON entry; War_Panel.OpenZhao fills
 * War_Data.ISoldierList with these, and recruiting copies the stats onto a new Chess.
 */
using LitJson;

/// <summary>
/// One soldier kind the player can recruit, from a userSoldierList entry.
/// </summary>
public class SoldierData
{
    public int Id;
    public int camp;
    public int quality;
    public string name;
    public string icon;
    public string skillIds;
    public float baseAttack;
    public float addAttack;
    public float baseHp;
    public float addHp;
    public float criticalStrikeRate;
    public float antiStrikeRate;
    public float continuityHurt;
    public float finalInjuryFree;
    public float criticalHurtRate;

    /// <summary>
    /// Each value is read through its string form and parsed, so a field sent as JSON text or as a
    /// JSON number both work; text that is not a number makes Parse throw and stops the fill.
    /// </summary>
    public void Init(JsonData data)
    {
        // CreateOnePKChess finds the soldier by comparing this Id's text with the card's Id.
        Id = int.Parse(data["soldierId"].ToString());
        camp = int.Parse(data["camp"].ToString());
        quality = int.Parse(data["quality"].ToString());
        name = data["name"].ToString();
        icon = data["icon"].ToString();
        skillIds = data["skillIds"].ToString();
        baseAttack = float.Parse(data["baseAttack"].ToString());
        addAttack = float.Parse(data["addAttack"].ToString());
        baseHp = float.Parse(data["baseHp"].ToString());
        addHp = float.Parse(data["addHp"].ToString());
        criticalStrikeRate = float.Parse(data["criticalStrikeRate"].ToString());
        antiStrikeRate = float.Parse(data["antiStrikeRate"].ToString());
        continuityHurt = float.Parse(data["continuityHurt"].ToString());
        finalInjuryFree = float.Parse(data["finalInjuryFree"].ToString());
        criticalHurtRate = float.Parse(data["criticalHurtRate"].ToString());
    }
}
