/// <summary>
/// Seat rows; the value is the row index into the seat positions, and the names are the names of
/// the row buttons.
/// </summary>
public enum SeatLine
{
    line_3 = 0,
    line_5 = 1,
    line_7 = 2
}
