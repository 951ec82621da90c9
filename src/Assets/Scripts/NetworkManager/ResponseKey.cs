// The key of a response's code (a CustomResponse) in an event's data, as ResponseManager adds it.
public static class ResponseKey
{
	/// <summary>
	/// Shares the slot of CustomKey.CustomRequest, so a request code and a response code cannot
	/// both be stored in one event's data.
	/// </summary>
	public const int CustomResponse = (int)ParamKeyBasic.EventCode;
}
