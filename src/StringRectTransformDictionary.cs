using UnityEngine;

/// <summary>
/// Maps a string key to a RectTransform so the Inspector can edit it.
/// </summary>
[System.Serializable]
public class StringRectTransformDictionary : SerializableDictionary<string, RectTransform>
{
}
