namespace PokerClass
{
	// A seat's role in the hand; NONE is the default before the deal assigns one.
	public enum PlayerState
	{
		NONE,
		UnderTheGun,
		SmallBlind,
		BigBlind,
		Other
	}
}
