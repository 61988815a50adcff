/// <summary>
/// PlayerPrefs keys. The Chapter_Section keys are formats of (ChapterId, Level, Difficulty).
/// </summary>
public static class PlayerSaveName
{
    // Best star count of a level.
    public const string Chapter_Section = "Chapter_{0}_Section_{1}_Difficulty_{2}";
    // 1 once the level's story target was met with three stars.
    public const string Chapter_Section_extTarget = "Chapter_{0}_Section_{1}_Difficulty_{2}_extTarget";
    // Total of the best star counts.
    public const string Player_Star = "Player_Star";
}
