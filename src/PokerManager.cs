using UnityEngine;
using PokerClass;

/// <summary>
/// Runs the table's poker game: the countdown, the deal and the moves of every player.
/// </summary>
public class PokerManager : MonoBehaviour
{
	public static PokerManager instance;
	internal Poker new_poker_game = new Poker();

	void Awake()
	{
		instance = this;
	}

	public void CountDownStart() { }
	public void FireCheckPokerStart() { }
	public void PredefinedInput(PredefineChoice choice) { }
	public void NoTurnInTime() { }
	public void RemovePokerPlayer(string userID) { }
	public void Reset(bool hard) { }
}
