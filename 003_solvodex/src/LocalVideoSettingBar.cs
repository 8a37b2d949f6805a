/*
 * Setting bar for local playback that switches its entries between pano and non-pano modes.
 */
using UnityEngine;
using solvodex;

public class LocalVideoSettingBar : VideoSettingBar
{
    public void SwitchToPanoMode(bool pano)
    {
        // Pano shows the rotate entry instead of the seat entry. It also disables the lock entry
        // and every button under the first VideoSceneSet, inactive ones included. Non-pano
        // reverses all of it.
        transform.Find("SwitchSeatEntry").gameObject.SetActive(!pano);
        transform.Find("RotateEntry").gameObject.SetActive(pano);

        SolvodexUISimpleButton[] btns = transform.GetComponentInChildren<VideoSceneSet>(true).GetComponentsInChildren<SolvodexUISimpleButton>(true);
        foreach (SolvodexUISimpleButton btn in btns)
        {
            btn.SetInteractible(!pano);
        }

        transform.Find("LockEntry").GetComponent <SolvodexUISimpleButton>().SetInteractible(!pano);
    }
}
