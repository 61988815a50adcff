using UnityEngine;

public static class UnityHelper
{
    /// <summary>
    /// Finds a child by its "a/b" path under parent, else the first object of that name in a
    /// depth-first search below parent. Null when there is none.
    /// </summary>
    public static Transform Find(Transform parent, string path)
    {
        if (parent == null || string.IsNullOrEmpty(path))
            return null;
        Transform result = parent.Find(path);
        if (result != null)
            return result;
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == path)
                return child;
            result = Find(child, path);
            if (result != null)
                return result;
        }
        return null;
    }
}
