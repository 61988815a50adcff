/*
 * Lists animation kinds as an enum whose values count from 0 in declaration order, so Move_Jump is
 * 0.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

public enum AnimationType
{
    Move_Jump,
    Attack,
    AttackKan,
    Talk,
    CreateChess,
    Transfer,
    JustKill,
    ChangeChess,
    Buff_MapEffect_3,
    Buff_MapEffect_5,
    Buff_Value_13,
    DestryChess,
}
