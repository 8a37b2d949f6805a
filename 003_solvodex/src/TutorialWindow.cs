/*
 * Pages through tutorial cards loaded from the windows/tutorial resource folder on a
 * TutorialBoard, driven by the Pre and Next buttons. Each press moves currentIndex first;
 * ReminderUpdate then clamps it to 0..4 and, if the press went past either end, shows the reminder
 * with a message for one real-time second.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Collections;
using ICSharpCode.SharpZipLib.Zip;
using solvodex;

/// <summary>
/// Tutorial window class.
/// </summary>
public class TutorialWindow : PosterWindow {
    public UnityEngine.Object[] tutorialCards = new UnityEngine.Object[] { };
    TutorialBoard tutorialBoard;
    GameObject reminder;
    int currentIndex;
	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void Start () {
        // Replaces anything set in the Inspector; the order of this array is the page order, and
        // the fixed range 0..4 below assumes at least five cards.
        tutorialCards = Resources.LoadAll("windows/tutorial");
		transform.Find("Pre").GetComponent<SolvodexUISimpleButton>().OnClick = ClickPre;
		transform.Find("Next").GetComponent<SolvodexUISimpleButton>().OnClick = ClickNext;

        tutorialBoard = GetComponentInChildren<TutorialBoard>();
        tutorialBoard.ForeGround = (Texture)tutorialCards[0];
        reminder = transform.Find("Reminder").gameObject;
        currentIndex = 0;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	protected override void Update () {
		
	}
    /// <summary>
    /// From page 0 the index becomes -1, no card is shown, and ReminderUpdate shows the first-page
    /// message and puts the index back to 0.
    /// </summary>
    void ClickPre()
    {
        currentIndex--;
        if (currentIndex >= 0)
            tutorialBoard.ForeGround = (Texture)tutorialCards[currentIndex];
        ReminderUpdate();
    }

    void ClickNext()
    {
        currentIndex++;
        if (currentIndex <= 4)
            tutorialBoard.ForeGround = (Texture)tutorialCards[currentIndex];
        ReminderUpdate();
    }

    void ReminderUpdate()
    {
        // Within range, a reminder that is still visible is hidden at once, so turning a page ends
        // the message early.
        if (currentIndex <= 4 && currentIndex >= 0)
        {
            if (reminder.GetComponent<SolvodexUISimpleButton>().enabled == true)
            {
                reminder.GetComponent<SolvodexUISimpleButton>().enabled = false;
                reminder.GetComponent<SolvodexUISimpleButton>().MarkContentDirty(true);
            }
        }else if(currentIndex >= 5)
        {
            reminder.GetComponent<SolvodexUISimpleButton>().LabelText = "当前已为最后一页";
            StartCoroutine(ShowReminder(1.0f));
            currentIndex = 4;
        }else if(currentIndex < 0)
        {
            reminder.GetComponent<SolvodexUISimpleButton>().LabelText = "当前已为第一页";
            StartCoroutine(ShowReminder(1.0f));
            currentIndex = 0;
        }
        return;
    }

    IEnumerator ShowReminder(float sec)
    {
        reminder.GetComponent<SolvodexUISimpleButton>().enabled = true;
        reminder.GetComponent<SolvodexUISimpleButton>().MarkContentDirty(true);
        // Real time, so the second elapses even when Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(sec);
        reminder.GetComponent<SolvodexUISimpleButton>().enabled = false;
        reminder.GetComponent<SolvodexUISimpleButton>().MarkContentDirty(true);
    }
}
