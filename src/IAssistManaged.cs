/// <summary>
/// An assist whose end is decided by its AssistPivot's splash.
/// </summary>
public interface IAssistManaged {
	void End();
}
