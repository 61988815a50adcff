using System;
using System.Collections;
using System.Reflection;
using LitJson;

namespace Jump.Tool
{
    /// <summary>
    /// Helpers for server replies, time and copies.
    /// </summary>
    public static class CommonUtil
    {
        /// <summary>
        /// The player's code from the server (findUserInfo baseInfo.code), stored by the sign-in screen.
        /// </summary>
        public static string UserCode = "";

        /// <summary>
        /// The reply's "status" ("success", "fail", ...), or "error" when the reply has none.
        /// </summary>
        public static string getStatus(object obj)
        {
            JsonData data = obj as JsonData;
            if (!hasKey(data, "status"))
                return "error";
            return data["status"].ToString();
        }

        /// <summary>
        /// True when data is an object holding key with a non-null value.
        /// </summary>
        public static bool hasKey(JsonData data, string key)
        {
            return data != null && data.IsObject && data.ContainsKey(key) && data[key] != null;
        }

        /// <summary>
        /// Added to the clock (tests pick a weekday).
        /// </summary>
        public static TimeSpan ClockShift = TimeSpan.Zero;

        public static DateTime GetDTime()
        {
            return DateTime.Now + ClockShift;
        }

        /// <summary>
        /// Unix time in milliseconds to local time.
        /// </summary>
        public static DateTime convertLongDateTime(long milliseconds)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(milliseconds).LocalDateTime;
        }

        public static string getUserisCode()
        {
            return UserCode;
        }

        /// <summary>
        /// A new object of the same type with every field copied; lists are copied into new lists.
        /// </summary>
        public static T DeepCopyByReflect<T>(T obj)
        {
            if (obj == null)
                return default(T);
            Type type = obj.GetType();
            if (type.IsValueType || obj is string)
                return obj;
            object copy = Activator.CreateInstance(type);
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                object value = field.GetValue(obj);
                IList list = value as IList;
                if (list != null && !value.GetType().IsArray)
                {
                    IList newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                        newList.Add(item);
                    value = newList;
                }
                else if (value is Array)
                {
                    value = ((Array)value).Clone();
                }
                field.SetValue(copy, value);
            }
            return (T)copy;
        }
    }
}
