using UnityEngine;
using solvodex;

/// <summary>
/// One row of the firmware release notes: the note's text on one line.
/// </summary>
public class ChangeListItem : SolvodexUISlate
{
    [SerializeField]
    private TextLayer _Name = new TextLayer();

    private ChangeListItemData _itemData;

    public ChangeListItemData ChangeListItemData
    {
        get { return _itemData; }
        set
        {
            _itemData = value;
            _Name.Text = _itemData.name;
            MarkContentDirty(true);
        }
    }

    public void Compose()
    {
        RemoveAllLayers();
        AddLayer(_Name);
        MarkContentDirty(true);
    }

    public void ComposeDefault()
    {
        RemoveAllLayers();
        MarkContentDirty(true);
    }
}
