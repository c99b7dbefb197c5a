/*
 * Spawns trail objects under this transform and keeps the static list that every trail joins and
 * leaves. ShowTrails and HideTrails switch the existing renderers and also set the flag that new
 * trails read in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class HelpTrails: MonoBehaviour
{
    public static HelpTrails instance;

    public GameObject trailObject;

    private float waitForSpawn;
    public float maxSpawnTimeDistance = 0.1f;
    public static bool showTrails = true;
    public int maxCount = 1;

    public static List<HelpTrail> trails = new List<HelpTrail>();

    public void Awake()
    {
        instance = this;

        // The list is static and outlives a scene, so entries left from a former one are dropped.
        trails.Clear();
    }

    public static void ShowTrails()
    {
        foreach(HelpTrail trail in trails)
        {
            trail.trail.renderer.enabled = true;
        }
        showTrails = true;
    }

    public static void HideTrails()
    {
        foreach (HelpTrail trail in trails)
        {
            trail.trail.renderer.enabled = false;
        }
        showTrails = false;
    }

    private void Update()
    {
        if (GlobalControl.isPaused)
        {
            return;
        }
        // A slider value of 0.5 allows 55 trails.
        maxCount = (int)(TutorialSceneAnimation.sliderValue*100)+5;

        waitForSpawn -= Time.deltaTime;
        if (waitForSpawn <= 0)
        {
            // At most one trail spawns per frame; while the list is full the timer keeps falling,
            // so one spawns as soon as there is room.
            if (trails.Count < maxCount)
            {
                waitForSpawn = Random.Range(0, maxSpawnTimeDistance);
                (Instantiate(trailObject) as GameObject).transform.parent = transform;
            }
        }
    }
}
