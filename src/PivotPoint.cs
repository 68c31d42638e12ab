/// <summary>
/// The point of a progress bar that stays on its parent's center while the bar grows.
/// </summary>
public enum PivotPoint { OnTop, OnBottom, OnLeft, OnRight }
