using UnityEngine;

/// <summary>
/// Maps a string key to a Sprite so the Inspector can edit it.
/// </summary>
[System.Serializable]
public class StringSpriteDictionary : SerializableDictionary<string, Sprite>
{
}
