using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The anger gauge: its image fills to HPrecent (0..1).
/// </summary>
public class PixelBoDong : MonoBehaviour
{
    public float HPrecent;

    void Update()
    {
        GetComponent<Image>().fillAmount = HPrecent;
    }
}
