using System.Collections.Generic;
using Jump.Route.Handler;
using UnityEngine;

namespace Jump.Service
{
    /// <summary>
    /// Player account calls: profile, sign-in week, daily tasks, tester (GM) calls. Each call posts to "LoginService/" + the method's name.
    /// </summary>
    public static class LoginService
    {
        public static void findUserInfo(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            HttpHandler.Post(owner, "LoginService/findUserInfo", param, callBack);
        }

        public static void getUserLevelInfo(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            HttpHandler.Post(owner, "LoginService/getUserLevelInfo", param, callBack);
        }

        public static void updateUserName(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            HttpHandler.Post(owner, "LoginService/updateUserName", param, callBack);
        }

        public static void updateUserInfo(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            HttpHandler.Post(owner, "LoginService/updateUserInfo", param, callBack);
        }

        public static void updateUserTips(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            HttpHandler.Post(owner, "LoginService/updateUserTips", param, callBack);
        }

        public static void getLastestMarketUserLog(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            HttpHandler.Post(owner, "LoginService/getLastestMarketUserLog", param, callBack);
        }

        public static void userSignin(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            HttpHandler.Post(owner, "LoginService/userSignin", param, callBack);
        }

        public static void getLastestDailyTaskUserLog(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            HttpHandler.Post(owner, "LoginService/getLastestDailyTaskUserLog", param, callBack);
        }

        public static void receiveDailyTaskReward(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            HttpHandler.Post(owner, "LoginService/receiveDailyTaskReward", param, callBack);
        }

        public static void addGmUserWelfare(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            HttpHandler.Post(owner, "LoginService/addGmUserWelfare", param, callBack);
        }

        public static void addUserGeneral(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            HttpHandler.Post(owner, "LoginService/addUserGeneral", param, callBack);
        }

        public static void SuperCode(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            HttpHandler.Post(owner, "LoginService/SuperCode", param, callBack);
        }

        public static void AllGuan(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            HttpHandler.Post(owner, "LoginService/AllGuan", param, callBack);
        }

        public static void AllLieZhuan(MonoBehaviour owner, Dictionary<string, object> param, CallBack<object> callBack)
        {
            HttpHandler.Post(owner, "LoginService/AllLieZhuan", param, callBack);
        }
    }
}
