// Stand-in for the serializable-dictionary asset: a Dictionary that Unity's inspector could store.
using System;
using System.Collections.Generic;

[Serializable]
public class SerializableDictionaryBase<TKey, TValue, TValueStorage> : Dictionary<TKey, TValue>, ISceneDictionary
{
    // The inspector filled the entries of a scene's dictionary; on a scene object a missing entry is supplied as any
    // other scene lookup is (see UnityEngine's Serialization).
    Func<TKey, TValue> supply;

    void ISceneDictionary.SupplyFrom(Func<string, Type, object> supplier) =>
        supply = key => supplier(key.ToString(), typeof(TValue)) is TValue value ? value : default;

    public new TValue this[TKey key]
    {
        get
        {
            if (!TryGetValue(key, out TValue value) && supply != null)
                base[key] = value = supply(key);
            return supply != null ? value : base[key];
        }
        set => base[key] = value;
    }

    // Replaces the entries with those of dict.
    public void CopyFrom(IDictionary<TKey, TValue> dict)
    {
        Clear();
        foreach (KeyValuePair<TKey, TValue> entry in dict)
            this[entry.Key] = entry.Value;
    }
}

internal interface ISceneDictionary
{
    void SupplyFrom(Func<string, Type, object> supplier);
}

[Serializable]
public class SerializableDictionary<TKey, TValue> : SerializableDictionaryBase<TKey, TValue, TValue>
{
}
