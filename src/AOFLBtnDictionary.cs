/*
 * Non-generic, serializable subtype of SerializableDictionary that maps int keys to AOFLButton.
 */
using UnityEngine;
using System;

[System.Serializable]
public class AOFLBtnDictionary : SerializableDictionary<int ,AOFLButton>
{

}
