/*
 * Shows one text message centered over the whole screen and fades it out over about one second.
 * Update subtracts deltaTime from an alpha that starts at 1. The message and alpha are static, so
 * a new message replaces the current one and restarts the fade. The component creates its own
 * GameObject on demand and destroys it once alpha reaches zero.
 */
using UnityEngine;

public class BlendingTextMessage : MonoBehaviour
{

    public static BlendingTextMessage instance;

    static string message;
    static float alpha;

    GUIStyle style;

    public BlendingTextMessage() { }

    public static void SetTextMessage(string message)
    {
        // After the object destroys itself, Unity's overloaded null check makes instance compare
        // equal to null, so the next message creates a fresh object.
        if (instance == null)
        {
            instance = new GameObject("BlendingTextMessage").AddComponent<BlendingTextMessage>();
        }

        BlendingTextMessage.message = message;
        alpha = 1f;
    }

    public void Update()
    {
        alpha -= Time.deltaTime;

        if (alpha <= 0)
        {
            Destroy(gameObject);
        }
    }

    public void OnGUI()
    {
        // A very negative depth draws this label above other OnGUI output.
        GUI.depth = -99999;

        Layout.SetGUITransparency(alpha);

        style = Layout.global_style_text_fullscreen;
        // GUIStyle is a reference type, so this alignment is written onto the shared global style
        // itself.
        style.alignment = TextAnchor.MiddleCenter;

        GUI.Label(new Rect(0, 0, Screen.width, Screen.height),
            message,
            style);

    }

}
