using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UIFrameWork
{
    /// <summary>
    /// Sits on the UI root canvas. Screens are built once from Resources/&lt;name&gt; as children of
    /// the canvas and then only hidden and shown. One Normal screen is current; showing another
    /// hides it and remembers it, so closing the new one brings it back. PopUp screens show on top.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        public static UIManager instance;
        public static Canvas can;

        private Dictionary<string, GameObject> allUI = new Dictionary<string, GameObject>();
        private GameObject currentNormal;
        // Normal screens hidden by a newer one, the newest last.
        private List<GameObject> history = new List<GameObject>();
        private GameObject tips;
        private int tipsSerial;

        void Awake()
        {
            instance = this;
            can = GetComponent<Canvas>();
        }

        public void ShowUI(string uiName, string arg2 = null)
        {
            GameObject go = GetView(uiName);
            if (go == null)
            {
                Debug.Log("UIManager: no view named " + uiName);
                return;
            }
            go.SetActive(true);
            go.transform.SetAsLastSibling();
            BaseUI ui = go.GetComponent<BaseUI>();
            if (ui == null || ui.currentUIType.type == UIFormType.Normal)
            {
                history.Remove(go);
                if (currentNormal != null && currentNormal != go && currentNormal.activeSelf)
                {
                    currentNormal.SetActive(false);
                    history.Remove(currentNormal);
                    history.Add(currentNormal);
                }
                currentNormal = go;
            }
            if (ui != null)
                ui.BeginAni();
        }

        /// <summary>
        /// ShowUI, then onShown(uiName) on the next frame, once the screen's Start has run.
        /// </summary>
        public void ShowUIasy(string uiName, CallBack<string> onShown, string fromUI)
        {
            ShowUI(uiName);
            GameObject go;
            if (allUI.TryGetValue(uiName, out go) && go != null)
                StartCoroutine(CallNextFrame(uiName, onShown));
        }

        IEnumerator CallNextFrame(string uiName, CallBack<string> onShown)
        {
            yield return null;
            if (onShown != null)
                onShown(uiName);
        }

        /// <summary>
        /// Builds the screens without showing them.
        /// </summary>
        public void BeforeLoadUI(string[] uiNames)
        {
            for (int i = 0; i < uiNames.Length; i++)
            {
                if (allUI.ContainsKey(uiNames[i]) && allUI[uiNames[i]] != null)
                    continue;
                GameObject go = GetView(uiNames[i]);
                if (go == null)
                    Debug.Log("UIManager: no view named " + uiNames[i]);
                else
                    go.SetActive(false);
            }
        }

        /// <summary>
        /// A short message on top of everything, hidden again after 2 seconds.
        /// </summary>
        public void ShowTips(string msg, float a = 0, float b = 0, float c = 0, bool d = false)
        {
            Debug.Log("Tips: " + msg);
            if (tips == null)
            {
                Transform found = can.transform.Find("Tips");
                if (found != null)
                {
                    tips = found.gameObject;
                }
                else
                {
                    GameObject prefab = Resources.Load<GameObject>("Tips");
                    if (prefab == null)
                        return;
                    tips = Instantiate(prefab, can.transform);
                    tips.name = "Tips";
                }
            }
            tips.SetActive(true);
            tips.transform.SetAsLastSibling();
            Transform text = UnityHelper.Find(tips.transform, "Text");
            if (text != null)
                text.GetComponent<Text>().text = msg;
            StartCoroutine(HideTips(++tipsSerial));
        }

        IEnumerator HideTips(int serial)
        {
            yield return new WaitForSeconds(2f);
            // A newer tip restarts the time.
            if (serial == tipsSerial && tips != null)
                tips.SetActive(false);
        }

        /// <summary>
        /// Called by BaseUI.CloseUI after the screen was hidden.
        /// </summary>
        internal void OnClosed(BaseUI ui, bool restore)
        {
            GameObject go = ui.gameObject;
            history.Remove(go);
            if (go != currentNormal)
                return;
            currentNormal = null;
            if (!restore)
                return;
            while (history.Count > 0)
            {
                GameObject last = history[history.Count - 1];
                history.RemoveAt(history.Count - 1);
                if (last == null)
                    continue;
                last.SetActive(true);
                last.transform.SetAsLastSibling();
                currentNormal = last;
                BaseUI lastUI = last.GetComponent<BaseUI>();
                if (lastUI != null)
                    lastUI.BeginAni();
                return;
            }
        }

        // The screen object, built from its view the first time; null when there is no view.
        GameObject GetView(string uiName)
        {
            GameObject go;
            if (allUI.TryGetValue(uiName, out go) && go != null)
                return go;
            GameObject prefab = Resources.Load<GameObject>(uiName);
            if (prefab == null)
                return null;
            go = Instantiate(prefab, can.transform);
            go.name = uiName;
            allUI[uiName] = go;
            return go;
        }
    }
}
