/*
 * Draws a background texture and the play and total time texts as three layers of a slate. The
 * setters change the text and mark the content dirty so it is redrawn.
 */
using solvodex;
using UnityEngine;

public class MovieSettingbar : SolvodexUISlate {
    [SerializeField]
    private TextureLayer _Bg = new TextureLayer(null, new Rect(0f, 0f, 1f, 1f), Color.white);
    [SerializeField]
    private TextLayer _PlayTime = new TextLayer();
    [SerializeField]
    private TextLayer _TotalTime = new TextLayer();

    protected override void Start() {
        base.Start();
        // Clearing first leaves exactly these three layers, in this order.
        base.RemoveAllLayers();
        base.AddLayer(this._Bg);
        base.AddLayer(this._PlayTime);
        base.AddLayer(this._TotalTime);
        base.MarkContentDirty(true);
    }

    public string PlayTime {
        set {
            // PlayTime marks the content dirty only when the text actually changes, while
            // TotalTime marks it dirty on every set.
            if (value != this._PlayTime.Text) {
                this._PlayTime.Text = value;
                base.MarkContentDirty(true);
            }
        }
    }

    public string TotalTime {
        set {
            this._TotalTime.Text = value;
            base.MarkContentDirty(true);
        }
    }
}
