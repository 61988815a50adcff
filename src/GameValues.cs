using UnityEngine;

/// <summary>
/// NPRMAL_PLAYING is value 0, so a default War_State means normal play.
/// </summary>
public enum War_State
{
    /// <summary>
    /// 正常下棋
    /// </summary>
    NPRMAL_PLAYING,
    /// <summary>
    /// 锦囊释放中
    /// </summary>
    JINNANG,
    /// <summary>
    /// 技能释放中
    /// </summary>
    JINENG,
    WAITING
}

public enum GameType
{
    STORY_PLAY,
    PK_PLAY,
    LIEZHUAN_PLAY,
    STORY = STORY_PLAY, Story = STORY_PLAY,
}
public enum JiNengState
{
    Select,
    Launch,
    SelectOver
}
