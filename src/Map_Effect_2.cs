/*
 * Makes the first two children half-transparent white and spins them in opposite directions by one
 * degree each frame, so the spin speed follows the frame rate.
 */
using UnityEngine;
using UnityEngine.UI;

public class Map_Effect_2 : MonoBehaviour
{
    Transform p1;
    Transform p2;
    void Awake()
    {

        p1 = this.transform.GetChild(0);
        p1.GetComponent<Image>().color = new Color(1,1,1,0.5f);
        p2 = this.transform.GetChild(1);
        p2.GetComponent<Image>().color = new Color(1,1,1,0.5f);
    }

    // Update is called once per frame
    void Update()
    {
        p1.transform.eulerAngles += new Vector3(0,0,1);
        p2.transform.eulerAngles += -new Vector3(0,0,1);
    }
}
