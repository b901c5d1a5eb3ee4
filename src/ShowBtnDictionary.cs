/*
 * Serializable dictionary subtype mapping string keys to GameButton components.
 */
using UnityEngine;

[System.Serializable]
public class ShowBtnDictionary : SerializableDictionary<string, GameButton>
{
}
