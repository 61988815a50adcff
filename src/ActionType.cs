/// <summary>
/// Zero is value 0, so an unset ActionType reads as Zero.
/// </summary>
public enum ActionType
{
    Zero,
    Move,
    Jump,
    MoveAttack,
    Attack,
    IsWuJiang,
    /// <summary>
    /// 击退
    /// </summary>
    Flee,
}
