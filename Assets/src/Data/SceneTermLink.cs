/*
 * Pairs a scene name with a term name, resolving the term through Language only on first access
 * and keeping it cached afterwards. The thumbnail is held in memory and also persisted in
 * PlayerPrefs as a Base64-encoded PNG under a key built from the scene name. The getter decodes
 * the stored image only while no texture is held.
 */
using UnityEngine;

public class SceneTermLink
{
    public string sceneName;
    public string termName;
    private Texture2D _thumbnail;
    private LanguageTerm _term;

    public SceneTermLink(string sceneName, string termName)
    {
        this.sceneName = sceneName;
        this.termName = termName;
    }

    public SceneTermLink(string sceneName, string termName, Texture2D thumbnail)
    {
        this._thumbnail = thumbnail;
        this.sceneName = sceneName;
        this.termName = termName;
    }

    public LanguageTerm term
    {
        get
        {
            if (_term == null)
            {
                UptateTerm();
            }
            return _term;
        }
    }

    public void UptateTerm()
    {
        // The global auto-add setting is saved, forced off for the lookup only, and then restored,
        // so the lookup runs with it disabled while later code sees the original value.
        bool tmpAutoAdd = Settings.autoAddAppereancesToTerms;
        Settings.autoAddAppereancesToTerms = false;

        _term = Language.GetLanguageTerm(termName);

        Settings.autoAddAppereancesToTerms = tmpAutoAdd;

        // The resolved term is passed by ref, so the right-to-left check may replace the cached
        // instance.
        if (Language.isRightToLeft)
        {
            Language.CheckForRightToLeftTitleAsText(ref _term);
        }
    }

    public Texture2D thumbnail
    {
        set
        {
            // A link whose sceneName is null ignores the assignment entirely, including the
            // in-memory field. An empty name is not null and still stores under the bare key
            // prefix.
            if (sceneName != default(string))
            {
                this._thumbnail = value;
                byte[] data = value.EncodeToPNG();
                string str = System.Convert.ToBase64String(data);
                PlayerPrefs.SetString("thumbnailData_" + sceneName, str);
            }
        }
        get
        {
            if (_thumbnail == null && PlayerPrefs.HasKey("thumbnailData_" + sceneName))
            {
                string str = PlayerPrefs.GetString("thumbnailData_" + sceneName);
                byte[] data = System.Convert.FromBase64String(str);
                // The 1x1 size is only a starting size, because LoadImage resizes the texture to
                // the dimensions of the decoded PNG.
                this._thumbnail = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                this._thumbnail.LoadImage(data);
                this._thumbnail.Apply();
            }
            return _thumbnail;
        }
    }
}
