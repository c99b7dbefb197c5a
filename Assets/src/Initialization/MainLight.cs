/*
 * Stores the latest MainLight as the static instance in Awake and applies the global light
 * settings right away. A later instance replaces the reference.
 */
using UnityEngine;

public class MainLight : MonoBehaviour {
    public static MainLight instance;

    public MainLight() { }

    public void Awake()
    {
        instance = this;
        GlobalLightSettings.ApplyToMainLight();
    }
}
