using UnityEngine;
using Coffee.UIEffects;
public class Map_Effect_1 : MonoBehaviour {
    UITransitionEffect UITF;
    // Use this for initialization
    void Awake () {
        UITF = GetComponent<UITransitionEffect>();

    }
    int d = -1;
    // Update is called once per frame
    void Update () {
        // The transition factor swings back and forth between 0.8 and 0.98 at 0.1 units per
        // second, which gives a slow pulse.
        UITF.effectFactor += d * Time.deltaTime*0.1f;
        if (UITF.effectFactor<0.8f)
        {
            d = 1;
        }
        else if(UITF.effectFactor >= 0.98f)
        {
            d = -1;
        }
	}
}
