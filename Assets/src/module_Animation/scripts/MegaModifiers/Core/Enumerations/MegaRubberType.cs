/*
 * Rubber presets with Custom first, so Custom is the default zero.
 */
using UnityEngine;

public enum MegaRubberType { Custom, SoftRubber, HardRubber, Jelly, SoftLatex }
