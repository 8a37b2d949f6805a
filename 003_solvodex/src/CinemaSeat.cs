/*
 * Holds three fixed seat positions and two static arrays of dark and bright seat objects.
 * InitSeatObj swaps in new arrays only when each matches the current array's length.
 */
using UnityEngine;

public class CinemaSeat {

    public static Vector3[] SeatPosition = { new Vector3(2197.514f,504.342f,8240), new Vector3(2197.514f,1029.342f,6062.347f), new Vector3(2197.514f,1585.342f,4241) };
    public static GameObject[] SeatObjs_Dark = new GameObject[3];
    public static GameObject[] SeatObjs_Bright = new GameObject[3];

    public static void InitSeatObj(GameObject[] seat_Dark, GameObject[] seat_Bright)
    {
        if (seat_Dark.Length != SeatObjs_Dark.Length || seat_Bright.Length != SeatObjs_Bright.Length)
        { return; }

        SeatObjs_Dark = seat_Dark;
        SeatObjs_Bright = seat_Bright;
    }
}
