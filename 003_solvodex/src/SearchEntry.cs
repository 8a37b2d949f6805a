/*
 * Wires the sibling button's click to SearchManager.OnEntryClick, passing that button along, once
 * the component starts.
 */
using UnityEngine;
using solvodex;

public class SearchEntry : MonoBehaviour {
    public SearchManager searchManager;
    // Use this for initialization
    void Start () {
        var entryBtn = GetComponent<SolvodexUISimpleButton>();
        entryBtn.OnClick = () =>
        {
            searchManager.OnEntryClick(entryBtn);
        };
    }   
}
