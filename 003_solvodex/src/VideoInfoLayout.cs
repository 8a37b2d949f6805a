/*
 * Draws a video's details or its comments as a stack of texture and text layers. Every setter
 * stores its value into a layer and marks the slate dirty; the title, star name, source text,
 * summary and commentator texts are also passed through StringFormat.truncateText with this
 * slate's rectTransform. ComposeDetail and ComposeComment each clear the layer list and add one of
 * two layer sets, so only the chosen view is drawn, and SwitchSource decides whether the source
 * appears as a logo, as text, or not at all.
 */
using UnityEngine;
using solvodex;

public class VideoInfoLayout : SolvodexUISlate
{
    /// <summary>
    /// Added first in both views; the background, cover, divider line and title layers are the ones
    /// the two views share.
    /// </summary>
    [SerializeField]
    TextureLayer _Background = new TextureLayer(null, new Rect(0.0f, 0.0f, 1.0f, 1.0f), Color.white);

    [SerializeField]
    TextureLayer _BackgroundCover = new TextureLayer(null, new Rect(0.037f, 0.3f, 0.476f, 0.668f), Color.white);
    
    [SerializeField]
    TextureLayer _CutoffLine = new TextureLayer(null, new Rect(0.297f, 0.752f, 0.65887f, 0.006f), Color.white);

    [SerializeField]
    TextLayer _VideoTitle = new TextLayer();

    /// <summary>
    /// The movie time, star, source and summary layers belong only to the detail view.
    /// </summary>
    [SerializeField]
    TextLayer _MovieTimeLabel = new TextLayer();

    [SerializeField]
    TextLayer _MovieTime = new TextLayer();

    [SerializeField]
    TextLayer _StarLabel = new TextLayer();

    [SerializeField]
    TextLayer _StarName = new TextLayer();

    [SerializeField]
    TextLayer _SourceLabel = new TextLayer();

    [SerializeField]
    TextureLayer _SourceLogo = new TextureLayer(null, new Rect(0.60497f, 0.496f, 0.07196f, 0.06f), Color.white);

    [SerializeField]
    TextLayer _SourceText = new TextLayer();

    [SerializeField]
    TextLayer _SummaryLabel = new TextLayer();

    [SerializeField]
    TextLayer _SummaryContent = new TextLayer();

    /// <summary>
    /// Icon, name and content layers for two commentators, used only by the comment view.
    /// </summary>
    [SerializeField]
    TextureLayer _CommentatorIconI = new TextureLayer(null, new Rect(0.29f, 0.62f, 0.36f, 0.82f), Color.white);
    [SerializeField]
    TextureLayer _CommentatorIconII = new TextureLayer(null, new Rect(0.29f, 0.31f, 0.36f, 0.52f), Color.white);
    [SerializeField]
    TextLayer _CommentatorNameI = new TextLayer();

    [SerializeField]
    TextLayer _CommentatorContentI = new TextLayer();
    [SerializeField]
    TextLayer _CommentatorNameII = new TextLayer();

    [SerializeField]
    TextLayer _CommentatorContentII = new TextLayer();

    public Texture BGImage
    {
        set
        {
            _Background.texture = value;
            MarkContentDirty(true);
        }
        get
        {
            return _Background.texture;
        }
    }

    public Texture ImageCover
    {
        set
        {
            _BackgroundCover.texture = value;
            MarkContentDirty(true);
        }
        get
        {
            return _BackgroundCover.texture;
        }
    }

    public Texture CutoffLine
    {
        set
        {
            _CutoffLine.texture = value;
            MarkContentDirty(true);
        }
        get
        {
            return _CutoffLine.texture;
        }
    }

    /// <summary>
    /// The raw value is stored before truncateText is called, so it receives the layer holding the
    /// new text; its result then replaces that text, and the getter returns the shortened string
    /// rather than the value passed in.
    /// </summary>
    public string VideoTitle
    {
        set
        {
            _VideoTitle.Text = value;
            _VideoTitle.Text = StringFormat.truncateText(_VideoTitle, rectTransform);
            MarkContentDirty(true);
        }
        get
        {
            return _VideoTitle.Text;
        }
    }

    /// <summary>
    /// Label setters store the text as given, without truncation.
    /// </summary>
    public string MovieTimeLabel
    {
        set
        {
            _MovieTimeLabel.Text = value;
            MarkContentDirty(true);
        }
        get
        {
            return _MovieTimeLabel.Text;
        }
    }

    public string MovieTime
    {
        set
        {
            _MovieTime.Text = value;
            MarkContentDirty(true);
        }
        get
        {
            return _MovieTime.Text;
        }
    }

    public string StarLabel
    {
        set
        {
            _StarLabel.Text = value;
            MarkContentDirty(true);
        }
        get
        {
            return _StarLabel.Text;
        }
    }

    /// <summary>
    /// Shortened the same way as VideoTitle.
    /// </summary>
    public string StarName
    {
        set
        {
            _StarName.Text = value;
            _StarName.Text = StringFormat.truncateText(_StarName, rectTransform);
            MarkContentDirty(true);
        }
        get
        {
            return _StarName.Text;
        }
    }

    public string SourceLabel
    {
        set
        {
            _SourceLabel.Text = value;
            MarkContentDirty(true);
        }
        get
        {
            return _SourceLabel.Text;
        }
    }

    /// <summary>
    /// Setting a texture does not make the logo visible; SwitchSource controls that.
    /// </summary>
    public Texture SourceLogo
    {
        set
        {
            _SourceLogo.texture = value;
            MarkContentDirty(true);
        }
        get
        {
            return _SourceLogo.texture;
        }
    }

    /// <summary>
    /// Shortened like VideoTitle; shown only when SwitchSource is told the source needs text rather
    /// than a logo.
    /// </summary>
    public string SourceText
    {
        set
        {
            _SourceText.Text = value;
            _SourceText.Text = StringFormat.truncateText(_SourceText, rectTransform);
            MarkContentDirty(true);
        }
        get
        {
            return _SourceText.Text;
        }
    }

    public string SummaryLabel
    {
        set
        {
            _SummaryLabel.Text = value;
            MarkContentDirty(true);
        }
        get
        {
            return _SummaryLabel.Text;
        }
    }

    public string SummaryContent
    {
        set
        {
            _SummaryContent.Text = value;
            _SummaryContent.Text = StringFormat.truncateText(_SummaryContent, rectTransform);
            MarkContentDirty(true);
        }
        get
        {
            return _SummaryContent.Text;
        }
    }

    /// <summary>
    /// Commentator icons are plain textures set as given; they appear only after ComposeComment.
    /// </summary>
    public Texture ImageCommentatorIconI
    {
        set
        {
            _CommentatorIconI.texture = value;
            MarkContentDirty(true);
        }
        get
        {
            return _CommentatorIconI.texture;
        }
    }
    public Texture ImageCommentatorIconII
    {
        set
        {
            _CommentatorIconII.texture = value;
            MarkContentDirty(true);
        }
        get
        {
            return _CommentatorIconII.texture;
        }
    }
    /// <summary>
    /// Names and contents of both commentators are shortened like VideoTitle.
    /// </summary>
    public string CommentatorNameI
    {
        set
        {
            _CommentatorNameI.Text = value;
            _CommentatorNameI.Text = StringFormat.truncateText(_CommentatorNameI, rectTransform);

            MarkContentDirty(true);
        }
        get
        {
            return _CommentatorNameI.Text;
        }
    }

    public string CommentatorContentI
    {
        set
        {
            _CommentatorContentI.Text = value;
            _CommentatorContentI.Text = StringFormat.truncateText(_CommentatorContentI, rectTransform);
            MarkContentDirty(true);
        }
        get
        {
            return _CommentatorContentI.Text;
        }
    }

    public string CommentatorNameII
    {
        set
        {
            _CommentatorNameII.Text = value;
            _CommentatorNameII.Text = StringFormat.truncateText(_CommentatorNameII, rectTransform);
            MarkContentDirty(true);
        }
        get
        {
            return _CommentatorNameII.Text;
        }
    }

    public string CommentatorContentII
    {
        set
        {
            _CommentatorContentII.Text = value;
            _CommentatorContentII.Text = StringFormat.truncateText(_CommentatorContentII, rectTransform);
            MarkContentDirty(true);
        }
        get
        {
            return _CommentatorContentII.Text;
        }
    }


    /// <summary>
    /// Detail view: thirteen layers, the four shared ones followed by time, source, star and
    /// summary. Commentator layers are left out, yet their setters still store text for a later
    /// ComposeComment.
    /// </summary>
    public void ComposeDetail()
    {
        RemoveAllLayers();
        AddLayer(_Background);
        AddLayer(_BackgroundCover);
        AddLayer(_CutoffLine);
        AddLayer(_VideoTitle);
        AddLayer(_MovieTimeLabel);
        AddLayer(_MovieTime);
        AddLayer(_SourceLabel);
        AddLayer(_SourceLogo);
        AddLayer(_SourceText);
        AddLayer(_StarLabel);
        AddLayer(_StarName);
        AddLayer(_SummaryLabel);
        AddLayer(_SummaryContent);

        MarkContentDirty(true);
    }

    /// <summary>
    /// Comment view: the four shared layers plus both commentators' names, icons and contents.
    /// Field values survive switching, so calling ComposeDetail afterwards shows the earlier detail
    /// text again.
    /// </summary>
    public void ComposeComment()
    {
        RemoveAllLayers();
        AddLayer(_Background);
        AddLayer(_BackgroundCover);
        AddLayer(_CutoffLine);
        AddLayer(_VideoTitle);
        
        AddLayer(_CommentatorNameI);
        AddLayer(_CommentatorNameII);
        AddLayer(_CommentatorIconI);
        AddLayer(_CommentatorIconII);
        AddLayer(_CommentatorContentI);
        AddLayer(_CommentatorContentII);

        MarkContentDirty(true);
    }

    /// <summary>
    /// Marks dirty again after the base enable, so the current layers are redrawn each time the
    /// slate becomes active.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        MarkContentDirty(true);
    }

    /// <summary>
    /// need controls the label, and the text layer shows only when need is true and isLogo is
    /// false, but the logo follows isLogo alone. So SwitchSource(true, false) shows label and text,
    /// (true, true) shows label and logo, and (false, true) shows only the logo. These layers are
    /// added only in the detail view.
    /// </summary>
    public void SwitchSource(bool need, bool isLogo)
    {
        _SourceLabel.Enabled = need;
        _SourceLogo.Enabled = isLogo;
        if (need == false)
            _SourceText.Enabled = false;
        else
            _SourceText.Enabled = !isLogo;
        MarkContentDirty(true);
    }
}
