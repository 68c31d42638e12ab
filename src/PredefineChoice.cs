/// <summary>
/// A move queued on the offline control box; the values follow the box's toggle order, and None
/// (-1) is the group's empty selection.
/// </summary>
public enum PredefineChoice { None = -1, CheckFold, CheckCall, CallAny, Fold }
