namespace Todo
{
	/// <summary>
	/// Status codes stored on each action: 1 Next Action, 2 Action, 3 On Hold, 4 Done.
	/// </summary>
	public enum NodeStatus
	{
		NotYetStarted = 1,
		Started = 2,
		Waiting = 3,
		Completed = 4
	}
}
