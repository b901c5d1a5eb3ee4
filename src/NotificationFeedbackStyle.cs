/*
 * Defines three notification feedback styles: Error as 0, Success 1, Warning 2.
 */
using UnityEngine;

public enum NotificationFeedbackStyle
{
	Error = 0,
	Success = 1,
	Warning = 2,
}
