/*
 * Holds every layer of the app popup as serialized fields and exposes write-only properties that
 * put text or textures into them. Values can be set in any order and at any time: a setter only
 * changes its own layer, while ComposeDetail or ComposeComment decides which layers the slate
 * holds. A value set for the hidden view stays stored and shows after the other Compose call. The
 * title, summary and comment texts are fitted to the slate's rectTransform as they are set, and
 * the other texts are kept as given.
 */
using UnityEngine;
using solvodex;

/// <summary>
/// App popup body, the counterpart of VideoInfoLayout: shows either the detail view or the comment
/// view by rebuilding its layer list. Every setter stores the value and marks the slate dirty.
/// </summary>
public class AppInfoLayout : SolvodexUISlate
{
    /// <summary>
    /// The rects follow Unity's Rect(x, y, width, height). This one spans 0 to 1 on both axes, the
    /// largest rectangle in the class, and it is the first layer of both views.
    /// </summary>
    [SerializeField]
    TextureLayer _Background = new TextureLayer(null, new Rect(0.0f, 0.0f, 1.0f, 1.0f), Color.white);

    /// <summary>
    /// Its texture is set only through ImageCover.
    /// </summary>
    [SerializeField]
    TextureLayer _BackgroundCover = new TextureLayer(null, new Rect(0.037f, 0.3f, 0.476f, 0.668f), Color.white);

    /// <summary>
    /// No setter touches this layer, so its texture comes only from the serialized data. Both views
    /// show it.
    /// </summary>
    [SerializeField]
    TextureLayer _CutoffLine = new TextureLayer(null, new Rect(0.297f, 0.752f, 0.65887f, 0.006f), Color.white);

    /// <summary>
    /// Text layers start from the default TextLayer, and nothing in this class sets their
    /// placement, only their Text.
    /// </summary>
    [SerializeField]
    TextLayer _GameTitle = new TextLayer();

    [SerializeField]
    TextLayer _GameScoreLabel = new TextLayer();

    /// <summary>
    /// The score itself is a texture set through GameScore, while its caption is text in
    /// _GameScoreLabel.
    /// </summary>
    [SerializeField]
    TextureLayer _GameScore = new TextureLayer(null, new Rect(0.6f, 0.68f, 0.15f, 0.04f), Color.white);

    [SerializeField]
    TextLayer _PriceLabel = new TextLayer();

    [SerializeField]
    TextLayer _PriceNumber = new TextLayer();

    [SerializeField]
    TextLayer _AppPkgSizeLabel = new TextLayer();

    [SerializeField]
    TextLayer _AppPkgSize = new TextLayer();

    [SerializeField]
    TextLayer _DownloadTimeLabel = new TextLayer();

    [SerializeField]
    TextLayer _DownloadTime = new TextLayer();

    [SerializeField]
    TextLayer _AppSourceLabel = new TextLayer();

    [SerializeField]
    TextLayer _AppSource = new TextLayer();

    /// <summary>
    /// The four controller icons (single controller, two controllers, head, touch) sit side by side
    /// in one row; each stays empty until the app is marked as supporting that input.
    /// </summary>
    [SerializeField]
    TextureLayer _GameControlerIconI = new TextureLayer(null, new Rect(0.6f, 0.3f, 0.04f, 0.06f), Color.white);
    /// <summary>
    /// Icon II starts 0.05 to the right of icon I (0.65 against 0.6) with the same 0.04 width,
    /// which leaves a 0.01 gap. Icons III and IV keep the same step.
    /// </summary>
    [SerializeField]
    TextureLayer _GameControlerIconII = new TextureLayer(null, new Rect(0.65f, 0.3f, 0.04f, 0.06f), Color.white);
    [SerializeField]
    TextureLayer _GameControlerIconIII = new TextureLayer(null, new Rect(0.7f, 0.3f, 0.04f, 0.06f), Color.white);
    [SerializeField]
    TextureLayer _GameControlerIconIV = new TextureLayer(null, new Rect(0.75f, 0.3f, 0.04f, 0.06f), Color.white);

    [SerializeField]
    TextLayer _SummaryLabel = new TextLayer();

    [SerializeField]
    TextLayer _SummaryContent = new TextLayer();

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

    public string GameTitle
    {
        set
        {
            _GameTitle.Text = value;
            // truncateText reads the layer it is given, so the raw value has to be stored first
            // and the fitted result then replaces it. A later change of rectTransform does not
            // re-fit text already set; the setter has to run again.
            _GameTitle.Text = StringFormat.truncateText(_GameTitle, rectTransform);
            MarkContentDirty(true);
        }
    }

    public string GameScoreLabel
    {
        set
        {
            // Labels are stored as given, without fitting. Only the title, the summary and the
            // comment texts pass through truncateText.
            _GameScoreLabel.Text = value;
            MarkContentDirty(true);
        }
    }

    public string PriceLabel
    {
        set
        {
            _PriceLabel.Text = value;
            MarkContentDirty(true);
        }
    }

    public string PriceNumber
    {
        set
        {
            _PriceNumber.Text = value;
            MarkContentDirty(true);
        }
    }

    public string AppPkgSizeLabel
    {
        set
        {
            _AppPkgSizeLabel.Text = value;
            MarkContentDirty(true);
        }
    }

    public string AppPkgSize
    {
        set
        {
            _AppPkgSize.Text = value;
            MarkContentDirty(true);
        }
    }

    public string DownloadTimeLabel
    {
        set
        {
            _DownloadTimeLabel.Text = value;
            MarkContentDirty(true);
        }
    }

    public string DownloadTime
    {
        set
        {
            _DownloadTime.Text = value;
            MarkContentDirty(true);
        }
    }

    public string AppSourceLabel
    {
        set
        {
            _AppSourceLabel.Text = value;
            MarkContentDirty(true);
        }
    }

    public string AppSource
    {
        set
        {
            _AppSource.Text = value;
            MarkContentDirty(true);
        }
    }

    public string SummaryLabel
    {
        set
        {
            _SummaryLabel.Text = value;
            MarkContentDirty(true);
        }
    }

    public string SummaryContent
    {
        set
        {
            _SummaryContent.Text = value;
            // The text is fitted against the whole slate's rectTransform, the same one every
            // truncated layer here uses, not against a rectangle of its own.
            _SummaryContent.Text = StringFormat.truncateText(_SummaryContent, rectTransform);
            MarkContentDirty(true);
        }
    }

    public string CommentatorNameI
    {
        set
        {
            _CommentatorNameI.Text = value;
            // Each of the four comment texts is fitted on its own, so a long name for one
            // commentator does not shorten the other.
            _CommentatorNameI.Text = StringFormat.truncateText(_CommentatorNameI, rectTransform);
            MarkContentDirty(true);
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
    }

    public string CommentatorNameII
    {
        set
        {
            _CommentatorNameII.Text = value;
            _CommentatorNameII.Text = StringFormat.truncateText(_CommentatorNameII, rectTransform);
            MarkContentDirty(true);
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
    }

    public Texture ImageCover
    {
        set
        {
            // The cover layer is in both views, so a new cover shows in whichever view is
            // composed.
            _BackgroundCover.texture = value;
            MarkContentDirty(true);
        }
    }

    public Texture GameScore
    {
        set
        {
            _GameScore.texture = value;
            MarkContentDirty(true);
        }
    }

    public Texture ImageGameControlerIconI
    {
        set
        {
            // An icon keeps its last texture until this setter is called again, because neither
            // Compose method clears it.
            _GameControlerIconI.texture = value;
            MarkContentDirty(true);
        }
    }

    public Texture ImageGameControlerIconII
    {
        set
        {
            _GameControlerIconII.texture = value;
            MarkContentDirty(true);
        }
    }

    public Texture ImageGameControlerIconIII
    {
        set
        {
            _GameControlerIconIII.texture = value;
            MarkContentDirty(true);
        }
    }

    public Texture ImageGameControlerIconIV
    {
        set
        {
            _GameControlerIconIV.texture = value;
            MarkContentDirty(true);
        }
    }

    public Texture ImageCommentatorIconI
    {
        set
        {
            // Commentator icons appear only in the comment view. Setting them while the detail
            // view is shown changes nothing visible until ComposeComment runs.
            _CommentatorIconI.texture = value;
            MarkContentDirty(true);
        }
    }

    public Texture ImageCommentatorIconII
    {
        set
        {
            _CommentatorIconII.texture = value;
            MarkContentDirty(true);
        }
    }

    /// <summary>
    /// Detail view: background, cover and divider, then title, score, price, size, downloads,
    /// source, the controller icons and the summary. The comment layers are left out.
    /// </summary>
    public void ComposeDetail()
    {
        // Clearing first is what lets the two views swap. Without it, the comment layers added by
        // ComposeComment would stay alongside the detail layers.
        RemoveAllLayers();
        AddLayer(_Background);
        AddLayer(_BackgroundCover);
        AddLayer(_CutoffLine);
        AddLayer(_GameTitle);
        AddLayer(_GameScoreLabel);
        AddLayer(_GameScore);
        AddLayer(_PriceLabel);
        AddLayer(_PriceNumber);
        AddLayer(_AppPkgSizeLabel);
        AddLayer(_AppPkgSize);
        AddLayer(_DownloadTimeLabel);
        AddLayer(_DownloadTime);
        AddLayer(_AppSourceLabel);
        AddLayer(_AppSource);
        AddLayer(_GameControlerIconI);
        AddLayer(_GameControlerIconII);
        AddLayer(_GameControlerIconIII);
        AddLayer(_GameControlerIconIV);
        AddLayer(_SummaryLabel);
        AddLayer(_SummaryContent);

        // The slate is marked dirty after the rebuild so that the new set of layers is picked up,
        // not only changed values.
        MarkContentDirty(true);
    }

    public void ComposeComment()
    {
        // The comment view keeps the first four detail layers (background, cover, divider and
        // title). It adds the two commentators' names, icons and texts in place of the remaining
        // detail layers.
        RemoveAllLayers();
        AddLayer(_Background);
        AddLayer(_BackgroundCover);
        AddLayer(_CutoffLine);
        AddLayer(_GameTitle);

        AddLayer(_CommentatorNameI);
        AddLayer(_CommentatorNameII);
        AddLayer(_CommentatorIconI);
        AddLayer(_CommentatorIconII);
        AddLayer(_CommentatorContentI);
        AddLayer(_CommentatorContentII);

        MarkContentDirty(true);
    }
}
