/*
 * Declares a serializable string-to-Toggle dictionary type for Unity inspector use.
 */
using System;
using TMPro;

using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

#pragma warning disable 649

[Serializable]
public class ToggleBtnDictionary : SerializableDictionary<string, Toggle> { };
