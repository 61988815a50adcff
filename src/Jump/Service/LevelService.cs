using System.Collections.Generic;
using Jump.Route.Handler;
using UnityEngine;

namespace Jump.Service
{
    /// <summary>
    /// Story levels (三國紛爭), biographies (武將列傳) and their score rewards. Each call posts to "LevelService/" + the method's name.
    /// </summary>
    public static class LevelService
    {
        public static void enterLevel(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            HttpHandler.Post(owner, "LevelService/enterLevel", param, callBack);
        }

        public static void finishLevel(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            HttpHandler.Post(owner, "LevelService/finishLevel", param, callBack);
        }

        public static void receiveUserDoubleReward(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            HttpHandler.Post(owner, "LevelService/receiveUserDoubleReward", param, callBack);
        }

        public static void getLevelScoreRewardList(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            HttpHandler.Post(owner, "LevelService/getLevelScoreRewardList", param, callBack);
        }

        public static void recieveLevelScoreReward(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            HttpHandler.Post(owner, "LevelService/recieveLevelScoreReward", param, callBack);
        }

        public static void LieZhuanrecieveLevelScoreReward(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            HttpHandler.Post(owner, "LevelService/LieZhuanrecieveLevelScoreReward", param, callBack);
        }

        public static void LieZhuanLoadSectionList(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            HttpHandler.Post(owner, "LevelService/LieZhuanLoadSectionList", param, callBack);
        }

        public static void LieZhuanEnterSection(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            HttpHandler.Post(owner, "LevelService/LieZhuanEnterSection", param, callBack);
        }

        public static void LieZhuanGetLevelList(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            HttpHandler.Post(owner, "LevelService/LieZhuanGetLevelList", param, callBack);
        }

        public static void LieZhuanEnterLevel(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            HttpHandler.Post(owner, "LevelService/LieZhuanEnterLevel", param, callBack);
        }
    }
}
