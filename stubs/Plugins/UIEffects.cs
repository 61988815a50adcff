// Stand-in for Coffee.UIEffects (UI effect components): the effect values are kept, nothing is drawn.
using UnityEngine;

namespace Coffee.UIEffects
{
    public enum EffectMode
    {
        None,
        Grayscale
    }

    public class UIEffect : MonoBehaviour
    {
        public EffectMode effectMode;
    }

    public class UIDissolve : MonoBehaviour
    {
        public float effectFactor;
    }

    public class UITransitionEffect : MonoBehaviour
    {
        public float effectFactor = 1;
    }
}
