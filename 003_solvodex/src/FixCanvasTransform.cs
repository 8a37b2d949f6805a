using UnityEngine;
using System.Collections;

public class FixCanvasTransform : MonoBehaviour {
    private bool _firstRun = true;

    /// <summary>
    /// The first enable is skipped. Later enables nudge z and then restore it, each a frame apart,
    /// ending at the original position.
    /// </summary>
    void OnEnable() {
        if (!_firstRun) {
            // Fix position on enable
            StartCoroutine(Fix());
        }
        _firstRun = false;
    }

    IEnumerator Fix() {
        float offset = float.Epsilon;

        Vector3 pos = transform.localPosition;

        // Update canvas
        yield return null;
        pos.z += offset;
        transform.localPosition = pos;

        // Update UI layout and ignore now on screen things
        yield return null;
        pos.z -= offset;
        transform.localPosition = pos;
    }

}
