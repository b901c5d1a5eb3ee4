/*
 * Serializable dictionary subtype mapping string keys to ShowCardButton components.
 */
using UnityEngine;

[System.Serializable]
public class ShowCardBtnDictionary : SerializableDictionary<string, ShowCardButton> {

}
