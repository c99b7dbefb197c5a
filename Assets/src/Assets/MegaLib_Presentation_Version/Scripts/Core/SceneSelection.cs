/*
 * Shows the scenes as a grid of thumbnail buttons taken from a SceneTermLink[,] indexed [row,
 * column], from the tutorial structure in tutorial scenes and from DioramaInfo otherwise. Each
 * filled cell draws a line to the next filled cell to its right and below, and top-row cells put
 * their term title as a caption in the title strip. Clicking a cell closes and destroys the box,
 * then switches the tutorial scene by column and row or loads the scene by name. Icons are static
 * and loaded on the first Awake.
 */
using UnityEngine;

public class SceneSelection : InfoBox
{
    private static Texture2D iconHome;
    private static Texture2D iconMagnifier;
    private static Texture2D iconNoThumb;
    private static Texture2D iconNoThumbHover;
    private static Texture2D iconNoThumbActive;

    public override void Awake()
    {
        // Only iconHome is checked, so all five icons load together once per run.
        if (SceneSelection.iconHome == null)
        {
            SceneSelection.iconHome = ResourceSupplier.LoadResource("core/icons/sceneselection/iconHome", typeof(Texture2D)) as Texture2D;
            SceneSelection.iconMagnifier = ResourceSupplier.LoadResource("core/icons/sceneselection/iconMagnifier", typeof(Texture2D)) as Texture2D;
            SceneSelection.iconNoThumb = ResourceSupplier.LoadResource("core/icons/sceneselection/iconNoThumb", typeof(Texture2D)) as Texture2D;
            SceneSelection.iconNoThumbHover = ResourceSupplier.LoadResource("core/icons/sceneselection/iconNoThumb_hover", typeof(Texture2D)) as Texture2D;
            SceneSelection.iconNoThumbActive = ResourceSupplier.LoadResource("core/icons/sceneselection/iconNoThumb_active", typeof(Texture2D)) as Texture2D;
        }

        this.xmlID = "core_scene_selection";

        this.SetOptions(1, true, true);

        base.Awake();

        // No panel is shown; the box closes through the added close icon or by choosing a scene.
        this.showPanel = false;

        this.AddCloseIcon();
    }

    public override void UpdateBounds()
    {
        this.SetCenteredBounds(0f, 0f);
    }

    protected override void DrawMainContent()
    {
        SceneTermLink[,] sceneStructure = Tutorial.isTutorialScene ? Tutorial.sceneStructure : DioramaInfo.sceneStructure;
        int width = sceneStructure.GetLength(1);
        int height = sceneStructure.GetLength(0);
        // The tutorial grid is always treated as 2 columns by 3 rows, whatever the array size.
        if (Tutorial.isTutorialScene)
        {
            width = 2;
            height = 3;
        }

        // Example: content 1000 wide with 3 columns gives min(200, 333.3) = 200; rows are at most
        // 100 pixels high.
        float itemWidth = Mathf.Min(this.contentRect.width * 0.2f, this.contentRect.width / width);
        float itemHeight = Mathf.Min(this.contentRect.height / height, 100f);

        float borderLineWidth = 5f;
        GUIStyle captionStyle = new GUIStyle(Layout.global_style_headline);
        captionStyle.alignment = TextAnchor.MiddleCenter;

        for (int heightIndex = 0; heightIndex < height; heightIndex++)
        {
            for (int widthIndex = 0; widthIndex < width; widthIndex++)
            {
                SceneTermLink element = sceneStructure[heightIndex, widthIndex];

                if (element != null)
                {
                    // Cells start below titleRect.height, which leaves the top strip for the
                    // captions.
                    Rect rect = new Rect(widthIndex * itemWidth, heightIndex * itemHeight + this.titleRect.height, itemWidth, itemHeight);
                    rect = Layout.AddStandardPadding(rect);

                    SceneTermLink neighbor;
                    if (widthIndex < width - 1)
                    {
                        // Finds only the nearest filled cell to the right, skipping empty ones,
                        // and draws from this cell's centre to that column's centre at (k + 0.5) *
                        // itemWidth.
                        for (int k = widthIndex + 1; k < width; k++)
                        {
                            neighbor = sceneStructure[heightIndex, k];
                            if (neighbor != null)
                            {
                                GUI.Label(new Rect(rect.center.x, rect.center.y - borderLineWidth * 0.5f, (k + 0.5f) * itemWidth - rect.center.x, borderLineWidth), StringSupplier.empty, Layout.widgets_style_outline);
                                break;
                            }
                        }
                    }

                    if (heightIndex == 0)
                    {
                        // Captions come only from the top row, so a column whose top cell is empty
                        // has no caption.
                        GUI.Label(new Rect(rect.x, 0f, rect.width, this.titleRect.height), element.term.title, captionStyle);
                    }

                    if (heightIndex < height - 1)
                    {
                        // Same search downward; the title offset is added back because row centres
                        // are measured below the title strip.
                        for (int k = heightIndex + 1; k < height; k++)
                        {
                            neighbor = sceneStructure[k, widthIndex];
                            if (neighbor != null)
                            {
                                GUI.Label(new Rect(rect.center.x - borderLineWidth * 0.5f, rect.center.y, borderLineWidth, (k + 0.5f) * itemHeight - rect.center.y + this.titleRect.height), StringSupplier.empty, Layout.global_scroll_view_outline);
                                break;
                            }
                        }
                    }

                    // The current scene's cell uses the highlighted style.
                    if (GUI.Button(rect, StringSupplier.empty, element.sceneName == SceneManager.actualScene ? Layout.sceneSelection_style_button_highlighted : Layout.sceneSelection_style_button))
                    {
                        this.Close();
                        this.Destroy();
                        if (Tutorial.isTutorialScene)
                        {
                            Tutorial.SetScene(widthIndex, heightIndex);
                        }
                        else
                        {
                            SceneManager.LoadNewScene(element.sceneName);
                        }
                    }
                    // Padded a second time so the icon sits inside the button frame.
                    rect = Layout.AddStandardPadding(rect);
                    bool hovered = RectSupplier.MouseInside(RectSupplier.Border(rect, Layout.sceneSelection_style_button), this.contentRect);

                    // A cell without a scene name shows the home icon; cells with a thumbnail show
                    // it; both add the magnifier on hover.
                    if (element.sceneName == null)
                    {
                        GUI.DrawTexture(rect, SceneSelection.iconHome, ScaleMode.ScaleToFit, true);
                        if (hovered)
                        {
                            GUI.DrawTexture(rect, SceneSelection.iconMagnifier, ScaleMode.ScaleToFit, true);
                        }
                    }
                    else if (element.thumbnail != null)
                    {
                        GUI.DrawTexture(rect, element.thumbnail, ScaleMode.ScaleToFit, true);
                        if (hovered)
                        {
                            GUI.DrawTexture(rect, SceneSelection.iconMagnifier, ScaleMode.ScaleToFit, true);
                        }
                    }
                    else
                    {
                        // Without a thumbnail, a placeholder shows the normal, hover or pressed
                        // state; pressed means the left button is held while hovering.
                        if (hovered)
                        {
                            if (Input.GetMouseButton(0))
                            {
                                GUI.DrawTexture(rect, SceneSelection.iconNoThumbActive, ScaleMode.ScaleToFit, true);
                            }
                            else
                            {
                                GUI.DrawTexture(rect, SceneSelection.iconNoThumbHover, ScaleMode.ScaleToFit, true);
                            }
                        }
                        else
                        {
                            GUI.DrawTexture(rect, SceneSelection.iconNoThumb, ScaleMode.ScaleToFit, true);
                        }
                    }
                }
            }
        }
    }
}
