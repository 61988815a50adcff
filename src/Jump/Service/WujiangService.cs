using System.Collections.Generic;
using Jump.Route.Handler;
using UnityEngine;

namespace Jump.Service
{
    /// <summary>
    /// Generals, the line-up and soldiers. Each call posts to "WujiangService/" + the method's name.
    /// </summary>
    public static class WujiangService
    {
        /// <summary>
        /// Each route string must match the server's route character for character; renaming a
        /// method here does not rename its route.
        /// </summary>
        public static void getUserGeneralList(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            // param may be null, as LoginUI passes it for this call; it goes to HttpHandler.Post
            // as given.
            HttpHandler.Post(owner, "WujiangService/getUserGeneralList", param, callBack);
        }

        public static void getUserGeneralIdList(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            HttpHandler.Post(owner, "WujiangService/getUserGeneralIdList", param, callBack);
        }

        /// <summary>
        /// Nothing is checked here; a wrong or missing key in param shows only in the server's
        /// reply.
        /// </summary>
        public static void updateUserGeneralOnBattle(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            HttpHandler.Post(owner, "WujiangService/updateUserGeneralOnBattle", param, callBack);
        }

        public static void offUserGeneralOnBattle(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            HttpHandler.Post(owner, "WujiangService/offUserGeneralOnBattle", param, callBack);
        }

        public static void upgradeUserGeneral(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            HttpHandler.Post(owner, "WujiangService/upgradeUserGeneral", param, callBack);
        }

        public static void getUserSoldierList(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            HttpHandler.Post(owner, "WujiangService/getUserSoldierList", param, callBack);
        }
    }
}
