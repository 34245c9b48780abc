/*
 * Names the two screen orientations, vertical and horizontal.
 */
using UnityEngine;

public enum ScreenDirection {
	ScreenDirectionVertical,
	ScreenDirectionHorizon
}
