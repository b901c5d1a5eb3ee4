/*
 * Lists five impact feedback styles, Heavy as 0 through Soft as 4.
 */
using UnityEngine;

public enum ImpactFeedbackStyle
{
	Heavy = 0,
	Medium = 1,
	Light = 2,
	Rigid = 3,
	Soft = 4,
}
