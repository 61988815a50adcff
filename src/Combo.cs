using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The combo counter shown over the board while one piece keeps jumping.
/// </summary>
public class Combo : MonoBehaviour
{
    private float showTime;

    public void ShowComb(int comboCount)
    {
        gameObject.SetActive(true);
        transform.GetChild(0).GetComponent<Text>().text = comboCount.ToString();
        showTime = 1f;
    }

    void Update()
    {
        showTime -= Time.deltaTime;
        if (showTime <= 0)
            gameObject.SetActive(false);
    }
}
