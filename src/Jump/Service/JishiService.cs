using System.Collections.Generic;
using Jump.Route.Handler;
using UnityEngine;

namespace Jump.Service
{
    /// <summary>
    /// The market (集市): free area and general area. Each call posts to "JishiService/" + the method's name.
    /// </summary>
    public static class JishiService
    {
        public static void getLastestMarketUserLog(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            HttpHandler.Post(owner, "JishiService/getLastestMarketUserLog", param, callBack);
        }

        public static void buyMarketFreeAreaInfo(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            HttpHandler.Post(owner, "JishiService/buyMarketFreeAreaInfo", param, callBack);
        }

        public static void buyMarketGeneralAreaInfo(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            HttpHandler.Post(owner, "JishiService/buyMarketGeneralAreaInfo", param, callBack);
        }
    }
}
