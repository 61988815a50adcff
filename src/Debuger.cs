/*
 * Forwards any message unchanged to Unity's Debug.Log, adding nothing.
 */
using UnityEngine;

public static class Debuger
{
    public static void Log(object message)
    {
        Debug.Log(message);
    }
}
