/*
 * Node of the options menu tree. Each entry registers itself in OptionsMenu.optionEntries and
 * links to its parent, which is looked up by id, so a parent must be created before its children.
 * In a parent's page the entry draws as a button. A click either calls callFunction with
 * dataObject or makes the entry currentOptionsEntry, whose DrawContent then shows a custom
 * drawContentFunction or its children's buttons in order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OptionsEntry
{
    public string uniqueId;
    public Texture2D icon;
    public Func<Texture2D> getIconFunction;
    public Action<object> callFunction;

    public string text;
    public string coreTermId;
    public string paragraphId;

    public object dataObject;
    public Action additionalDraw;
    public Action drawContentFunction;

    public LayoutScrollView scrollView = new LayoutScrollView();

    private OptionsEntry parent;
    private List<OptionsEntry> childs = new List<OptionsEntry>();

    private Rect lastRect;
    private Vector2 relativeClickPosition;

    /// <summary>
    /// A duplicate id logs an error and returns before registering, so that entry is in no list. An
    /// unknown parent still registers the entry, but no page shows it. Inserting after b in [a, b,
    /// c] gives [a, b, new, c]; an unknown sibling appends at the end.
    /// </summary>
    public OptionsEntry(string uniqueId, string parentId, string insertAfterEntryId = null)
    {
        this.uniqueId = uniqueId;

        if (OptionsMenu.GetOptionsEntry(uniqueId) != null)
        {
            Debug.LogError("OptionsEntry with id = '" + uniqueId + "' already exists. adding prevented.");
            return;
        }

        if (parentId != null)
        {
            this.parent = OptionsMenu.GetOptionsEntry(parentId);
            if (parent == null)
            {
                Debug.LogError("parent optionsEntry with id = '" + parentId + "' not found. entry will not be reachable.");
            }
            else
            {
                if (insertAfterEntryId == null)
                {
                    parent.childs.Add(this);
                }
                else
                {
                    OptionsEntry sibling = parent.GetChild(insertAfterEntryId);
                    if (sibling == null)
                    {
                        Debug.LogError("cant add OptionsEntry after '" + insertAfterEntryId + "' because no such entry was found. adding at end.");
                        parent.childs.Add(this);
                    }
                    else
                    {
                        parent.childs.Insert(parent.childs.IndexOf(sibling) + 1, this);
                    }
                }
            }
        }
        OptionsMenu.optionEntries.Add(this);
    }

    public Rect GetAbsoluteLastRect()
    {
        return this.lastRect;
    }

    public Vector2 GetRelativeClickPosition()
    {
        return this.relativeClickPosition;
    }

    public OptionsEntry GetParent()
    {
        return this.parent;
    }

    /// <summary>
    /// Returns the first child whose id matches according to StringSupplier.CheckStringsEqual, or
    /// null.
    /// </summary>
    public OptionsEntry GetChild(string uniqueId)
    {
        if (this.childs != null)
        {
            foreach (OptionsEntry child in this.childs)
            {
                if (StringSupplier.CheckStringsEqual(uniqueId, child.uniqueId)) return child;
            }
        }
        return null;
    }

    /// <summary>
    /// coreTermId takes precedence over text: paragraphId picks a paragraph of the core term,
    /// otherwise its title is used, and a missing term yields "_not found_".
    /// </summary>
    public string GetButtonText()
    {
        string text = "_not found_";
        if (this.coreTermId != null)
        {
            LanguageTerm languageTerm = Language.actualCoreLanguage.GetTerm(this.coreTermId);
            if (languageTerm != LanguageTerm.emptyTerm)
            {
                if (this.paragraphId == null)
                {
                    text = languageTerm.title;
                }
                else
                {
                    text = languageTerm.GetParagraphText(this.paragraphId);
                }
            }
            else
            {
                Debug.LogError("Term with id '" + this.coreTermId + "' not found");
            }
        }
        else
        {
            text = this.text;
        }
        return text;
    }

    public void DrawOptionsButton()
    {
        // The click counts only when scrolling content is clickable. getIconFunction, when set,
        // overrides the fixed icon.
        if (InfoBoxLayout.DrawOptionsButton(this.GetButtonText(), this.getIconFunction != null ? this.getIconFunction() : this.icon, false) && UserInputInfo.scrollingContentClickable)
        {
            // Uses the rect stored on the previous draw, and flips y because mouse coordinates
            // start at the bottom. Example: rect (100, 200, 400, 100), screen height 1080, mouse
            // (300, 830) gives (0.5, 0.5).
            this.relativeClickPosition = new Vector2((Input.mousePosition.x - this.lastRect.x) / this.lastRect.width, (Screen.height - Input.mousePosition.y - this.lastRect.y) / this.lastRect.height);
            if (this.callFunction != null)
            {
                this.callFunction(this.dataObject);
            }
            else
            {
                OptionsMenu.currentOptionsEntry = this;
            }
        }
        // Stores this frame's button rect for the next click.
        RectSupplier.GetAbsoluteLastRect(ref this.lastRect);

        if (this.additionalDraw != null)
        {
            this.additionalDraw();
        }
    }

    public void DrawContent()
    {
        if (this.drawContentFunction != null)
        {
            this.drawContentFunction();
        }
        else
        {
            foreach (OptionsEntry entry in this.childs)
            {
                entry.DrawOptionsButton();
            }
        }
    }

    /// <summary>
    /// Only detaches the entry from its parent's children; it stays in OptionsMenu.optionEntries.
    /// </summary>
    public void Finalize()
    {
        if (this.parent != null)
        {
            this.parent.childs.Remove(this);
        }
    }
}
