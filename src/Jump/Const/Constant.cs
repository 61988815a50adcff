using System;

namespace Jump.Const
{
    /// <summary>
    /// Client settings: the game server's address and the client version.
    /// </summary>
    public static class Constant
    {
        /// <summary>
        /// Base address of the game server, ending in '/'; every request goes to base_url + "Service/method".
        /// Taken from the environment variable GAME_SERVER_URL when set.
        /// </summary>
        public static string base_url = ServerUrl();

        public static string NEW_VERSION = "1.0.0";

        /// <summary>
        /// The configured server address: GAME_SERVER_URL, else this machine on port 8680.
        /// </summary>
        public static string ServerUrl()
        {
            string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            if (string.IsNullOrEmpty(url))
                return "http://127.0.0.1:8680/";
            return url.EndsWith("/") ? url : url + "/";
        }
    }
}
