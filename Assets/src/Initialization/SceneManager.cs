/*
 * Static scene navigation over DioramaInfo.sceneStructure, a grid of SceneTermLink whose first
 * index is the detail level (Y) and second the horizontal position (X). CheckScenePosition finds
 * the current scene in the grid and sets the zoom flags. The zoom and move methods then load the
 * nearest non-null cell in their direction through LoadNewScene. LoadScene alternates
 * thisIsTheLoadingScene, so a call from a normal scene loads the loading scene and the next call
 * loads sceneToLoad.
 */
using UnityEngine;

public class SceneManager : MonoBehaviour
{
    public const string loadingSceneName = "scene_loading";

    /// <summary>
    /// actualScene stays empty until CheckScenePosition adopts the running level or LoadScene sets
    /// the target. sceneToLoad stays null until a target is given.
    /// </summary>
    public static string actualScene = string.Empty;
    public static string sceneToLoad = null;
    public static bool thisIsTheLoadingScene = false;

    //it is important to set the startingSceneLoaded AFTER loading (for example in the Start-Method of the scene) the first scene
    static bool startingSceneLoaded = false;

    /// <summary>
    /// Grid coordinates of actualScene. Both become -1 when CheckScenePosition cannot find it,
    /// which the zoom and move methods treat as "nothing to do".
    /// </summary>
    static int actualScenePositionX = 0;
    static int actualScenePositionY = 0;

    public SceneManager() { }

    public static int GetActualScenePositionX()
    {
        return actualScenePositionX;
    }

    public static int GetActualScenePositionY()
    {
        return actualScenePositionY;
    }

    public static bool SceneInStructure(string scene)
    {
        // Scans every cell, skips empty ones, and returns true on the first name match.
        SceneTermLink[,] sceneStructure = DioramaInfo.sceneStructure;
        for (int i = 0; i < sceneStructure.GetLength(0); i++)
        {
            for (int j = 0; j < sceneStructure.GetLength(1); j++)
            {
                if (sceneStructure[i, j] != null)
                {
                    if (sceneStructure[i, j].sceneName == scene)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Set by CheckScenePosition for the column holding the current scene. Zoom-out means a scene
    /// exists at a lower row index, zoom-in means one exists at a higher row index.
    /// </summary>
    public static bool zoomOutPossible = false;
    public static bool zoomInPossible = false;

    public static bool CheckScenePosition()
    {
        // Inside the loading scene no lookup happens, and the flags and coordinates keep their
        // previous values.
        if (Application.loadedLevelName == loadingSceneName)
        {
            return true;
        }

        // On the first check with no scene recorded, the running level becomes actualScene and
        // counts as the starting scene. A later LoadScene then skips its first-start branch.
        if (actualScene == string.Empty)
        {
            actualScene = Application.loadedLevelName;
            startingSceneLoaded = true;
        }
        SceneTermLink[,] sceneStructure = DioramaInfo.sceneStructure;
        bool middleSceneFound = false;

        // Columns are scanned outer, rows inner. Example: column [A, null, B, C] with actualScene
        // B: A sets zoomOutPossible, B records X = column and Y = 2, and C sets zoomInPossible.
        // The flags are reset per column, so only the matching column's values survive the break.
        for (int i = 0; i < sceneStructure.GetLength(1); i++)
        {
            zoomOutPossible = false;
            zoomInPossible = false;
            for (int j = 0; j < sceneStructure.GetLength(0); j++)
            {
                if (sceneStructure[j, i] != null)
                {
                    if (sceneStructure[j, i].sceneName == actualScene)
                    {
                        actualScenePositionX = i;
                        actualScenePositionY = j;

                        middleSceneFound = true;
                    }
                    else if (!middleSceneFound)
                    {
                        zoomOutPossible = true;

                    }
                    else
                    {
                        zoomInPossible = true;
                    }
                }
            }
            if (middleSceneFound)
                break;
        }
        
        
        // When no column matched, the last column's leftover flags are cleared and the coordinates
        // set to -1.
        if (!middleSceneFound)
        {
            zoomOutPossible = false;
            zoomInPossible = false;

            actualScenePositionX = -1;
            actualScenePositionY = -1;

            return false;
        }
        else
        {
            return true;
        }
    }

    public static void LoadScene()
    {
        // First start: sceneToLoad becomes DioramaInfo.startScene only outside the tutorial scene
        // and when no start options name a scene. Setting thisIsTheLoadingScene makes the code
        // below load sceneToLoad directly, skipping the loading scene.
        if (!startingSceneLoaded)
        {
            startingSceneLoaded = true;
            if (!Tutorial.isTutorialScene)
            {
                if (StartOptions.currentOptions == null || string.IsNullOrEmpty(StartOptions.currentOptions.sceneName))
                {
                    sceneToLoad = DioramaInfo.startScene;
                }
            }
            thisIsTheLoadingScene = true;
        }

        // Trace from a normal scene: the flag is false, so it is set true and the loading scene is
        // loaded. The next call finds it true, clears it, and loads sceneToLoad.
        if (!thisIsTheLoadingScene)
        {
            thisIsTheLoadingScene = true;
            Debugger.LogLow("loading scene: 'LoadingScene'");
            Application.LoadLevel(loadingSceneName);
        }
        else
        {
            thisIsTheLoadingScene = false;
            Debugger.LogLow("loading scene: '" + sceneToLoad + "'");
            // actualScene is set before the load, so CheckScenePosition in the new scene looks for
            // the target.
            actualScene = sceneToLoad;
            Application.LoadLevel(sceneToLoad);
        }
    }

    public static void LoadNewScene(string newScene)
    {
        sceneToLoad = newScene;
        LoadScene();
    }

    #region zoom

    /// <summary>
    /// Searches higher row indexes in the same column and skips empty cells. Example: Y = 1 with
    /// row 2 empty and row 3 filled loads row 3. Returns true when a load starts or when the
    /// current scene is not in the grid, and false when no scene lies below.
    /// </summary>
    public static bool ZoomInOneDetailLevel()
    {
        if (actualScenePositionY == -1)
            return true;
        for (int j = actualScenePositionY + 1; j < DioramaInfo.sceneStructure.GetLength(0); j++)
        {
            SceneTermLink newScene = DioramaInfo.sceneStructure[j, actualScenePositionX];

            if (newScene != null)
            {
                LoadNewScene(newScene.sceneName);
                return true;
            }
        }
        return false; //true: change halted (structure end).
    }

    #endregion zoom

    /// <summary>
    /// Mirror of zoom-in: searches lower row indexes down to 0 in the same column.
    /// </summary>
    public static bool ZoomOutOneDetailLevel()
    {
        if (actualScenePositionY == -1)
            return true;
        for (int j = actualScenePositionY - 1; j > -1; j--)
        {
            SceneTermLink newScene = DioramaInfo.sceneStructure[j, actualScenePositionX];

            if (newScene != null)
            {
                LoadNewScene(newScene.sceneName);
                return true;
            }
        }
        return false; //true: change halted (structure end).
    }

    /// <summary>
    /// Wraps around the row and checks at most width - 1 cells, never the current one. Example:
    /// with 4 columns and X = 3, it tries columns 0, 1 and 2 in that order and returns false if all
    /// are empty.
    /// </summary>
    public static bool MoveOneSceneRight()
    {
        if (actualScenePositionX == -1)
            return true;
        int actualSearchNeighbour = (actualScenePositionX + 1) % DioramaInfo.sceneStructure.GetLength(1);

        int travelTimes = 0;
        while (travelTimes < DioramaInfo.sceneStructure.GetLength(1) - 1)
        {
            ++travelTimes;
            SceneTermLink newScene = DioramaInfo.sceneStructure[actualScenePositionY, actualSearchNeighbour];

            if (newScene != null)
            {
                LoadNewScene(newScene.sceneName);
                return true;
            }
            actualSearchNeighbour = (actualSearchNeighbour + 1) % DioramaInfo.sceneStructure.GetLength(1);
        }
        return false; //true: change halted (no neighbours).
    }

    public static bool MoveOneSceneLeft()
    {
        if (actualScenePositionX == -1)
            return true;
        // Adding the width before subtracting 1 keeps the modulo non-negative. With X = 0 and
        // width 4 it yields 3, where a plain X - 1 would give -1 from C#'s %.
        int actualSearchNeighbour = (actualScenePositionX + DioramaInfo.sceneStructure.GetLength(1) - 1) % DioramaInfo.sceneStructure.GetLength(1);

        int travelTimes = 0;
        while (travelTimes < DioramaInfo.sceneStructure.GetLength(1) - 1)
        {
            ++travelTimes;
            SceneTermLink newScene = DioramaInfo.sceneStructure[actualScenePositionY, actualSearchNeighbour];

            if (newScene != null)
            {
                LoadNewScene(newScene.sceneName);
                return true;
            }
            actualSearchNeighbour = (actualSearchNeighbour + DioramaInfo.sceneStructure.GetLength(1) - 1) % DioramaInfo.sceneStructure.GetLength(1);
        }
        return false; //true: change halted (no neighbours).
    }
}
