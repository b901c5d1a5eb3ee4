// Stand-in for the serializable-dictionary asset: a Dictionary that Unity's inspector could store.
using System;
using System.Collections.Generic;

[Serializable]
public class SerializableDictionaryBase<TKey, TValue, TValueStorage> : Dictionary<TKey, TValue>
{
    // Replaces the entries with those of dict.
    public void CopyFrom(IDictionary<TKey, TValue> dict)
    {
        Clear();
        foreach (KeyValuePair<TKey, TValue> entry in dict)
            this[entry.Key] = entry.Value;
    }
}

[Serializable]
public class SerializableDictionary<TKey, TValue> : SerializableDictionaryBase<TKey, TValue, TValue>
{
}
