/*
 * Converts lists to and from JSON with Unity's JsonUtility, which reads only objects at the top
 * level, by wrapping the list as a single list field.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Wrapper<T>
{
    public List<T> list;

    public Wrapper(List<T> list)
    {
        this.list = list;
    }

    public static List<T> DeserializeRawJsonList(string raw)
    {
        // A raw array such as [1,2] becomes {"list": [1,2]}.
        string wrapped = "{ \"list\" : " + raw + "}";
        Wrapper<T> container = JsonUtility.FromJson<Wrapper<T>>(wrapped);

        return container.list;
    }

    public static string WrapAndSerializeRawList(List<T> list)
    {
        return JsonUtility.ToJson(new Wrapper<T>(list));
    }

    public static List<T> DeserializeWrappedList(string wrapped)
    {
        if (!string.IsNullOrEmpty(wrapped))
        {
            Wrapper<T> container = JsonUtility.FromJson<Wrapper<T>>(wrapped);
            return container.list;
        }

        return null;
    }
}
