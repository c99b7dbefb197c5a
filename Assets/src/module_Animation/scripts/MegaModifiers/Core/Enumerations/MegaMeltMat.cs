/*
 * Melt material presets plus Custom, numbered 0 to 4 in order.
 */
using UnityEngine;

public enum MegaMeltMat { Ice, Glass, Jelly, Plastic, Custom }
