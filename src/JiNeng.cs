/*
 * Abstract base for a skill attached to a Chess piece: subclasses override the player entry point,
 * the robot entry point, the robot usability check and the damage roll.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public abstract class JiNeng : MonoBehaviour
{
    public JiNengState jiNengState;
    public JiNengConfig myJNC;
    public Chess MyWuJiang;
    public virtual void UseJiNeng()
    {

    }
    public virtual void RobotUseJiNeng()
    {

    }
    /// <summary>
    /// By default a robot cannot use the skill, so this destroys the current skill object on WP and
    /// clears NowJineng before returning false.
    /// </summary>
    public virtual bool RobotCanUse()
    {
        GameObject.Destroy(Singleton<War_Data>.Instance.WP.NowJineng.gameObject);
        Singleton<War_Data>.Instance.WP.NowJineng = null;
        return false;
    }
    public virtual bool GetJiNengShangHai(out int shanghai, Map_Button MB)
    {
        shanghai = 1;
        return false;
    }
}
