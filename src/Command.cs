namespace Todo
{
	/// <summary>
	/// An undoable change. SavePoint marks the command on top of the undo stack at the last save.
	/// </summary>
	public abstract class Command
	{
		public bool SavePoint;

		public abstract void Undo();

		public abstract void Redo();
	}
}
