using UnityEngine.UI;

/// <summary>
/// A stage card of the biography carousel: the button and the stage it shows.
/// </summary>
public class LieZhuan_Button : Button
{
    public LieZhuanConfig nowLieZhuanConfig;
}
