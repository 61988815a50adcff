using UnityEngine;
using UnityEngine.UI;

namespace UIFrameWork
{
    /// <summary>
    /// How a screen is shown: Normal screens replace each other, PopUp screens show on top.
    /// </summary>
    public class UIType
    {
        public UIFormType type = UIFormType.Normal;
        public UIFormShowMode mode = UIFormShowMode.Normal;
        public UIFormLucenyType lucenyType = UIFormLucenyType.Lucency;
    }

    /// <summary>
    /// Base of every screen. The screen object is kept once built; closing only hides it.
    /// </summary>
    public class BaseUI : MonoBehaviour
    {
        // Set by a field initializer so each screen's own Awake can fill it in.
        public UIType currentUIType = new UIType();

        public virtual void BeginAni()
        {
        }

        public virtual void EndAni()
        {
        }

        public void OpenUI(string uiName)
        {
            UIManager.instance.ShowUI(uiName);
        }

        /// <summary>
        /// Hides this screen. With restore, a Normal screen that was current brings back the one it
        /// replaced. onClosed gets the screen's name.
        /// </summary>
        public void CloseUI(CallBack<string> onClosed, bool restore = true)
        {
            EndAni();
            gameObject.SetActive(false);
            if (UIManager.instance != null)
                UIManager.instance.OnClosed(this, restore);
            if (onClosed != null)
                onClosed(name);
        }

        public void RigisterBtnOnClick(string childPath, CallBack<GameObject> onClick)
        {
            Transform child = UnityHelper.Find(transform, childPath);
            if (child == null)
            {
                Debug.Log(name + ": no child " + childPath);
                return;
            }
            GameObject go = child.gameObject;
            child.GetComponent<Button>().onClick.AddListener(() => onClick(go));
        }
    }
}
