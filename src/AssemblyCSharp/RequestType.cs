namespace AssemblyCSharp
{
	/// <summary>
	/// What App42Manager.FireRequestForEntry does with the player's record.
	/// </summary>
	public enum RequestType { CreateNew }
}
