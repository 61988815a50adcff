using LitJson;

/// <summary>
/// One general the player owns, from a userGeneralList entry; name and icon come from HeroConfig.
/// </summary>
public class HeroData
{
    public int Id;
    public int level;
    public int count;
    public int quality;
    public int camp;
    public string name;
    public string icon;

    public void Init(JsonData data)
    {
        Id = int.Parse(data["generalId"].ToString());
        level = int.Parse(data["level"].ToString());
        count = int.Parse(data["count"].ToString());
        quality = int.Parse(data["quality"].ToString());
        camp = int.Parse(data["camp"].ToString());
        HeroConfig config = GameConfigDataBase.GetConfigData<HeroConfig>(Id.ToString());
        if (config != null)
        {
            name = config.name;
            icon = config.icon;
        }
    }
}
