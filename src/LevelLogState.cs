/// <summary>
/// Level events sent to the statistics address; the name goes into the request.
/// </summary>
public enum LevelLogState
{
	Start,
	Fail,
	Success,
	RestartOnFail,
	RestartOnSuccess,
	Cancel,
	RestartOnPause
}
