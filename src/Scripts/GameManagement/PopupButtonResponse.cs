/// <summary>
/// Use for popup button respond when popup is closed
/// </summary>
public enum PopupResponse {
    /// <summary>
    /// Confirm is 0, so an unset response reads as Confirm.
    /// </summary>
    Confirm, Cancel, Close, FinishShow, FinishHide, Timesup
}
