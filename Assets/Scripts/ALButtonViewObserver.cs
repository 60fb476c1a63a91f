/// <summary>
/// Press and release callbacks; the sender arrives as object, so implementers compare or cast it.
/// </summary>
public interface ALButtonViewObserver
{
	void buttonWasPressed(object view);
	void buttonWasReleased(object view);
}
