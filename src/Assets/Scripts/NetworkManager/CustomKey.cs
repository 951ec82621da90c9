// The key of a request's code (a CustomRequest) in an event's data, as RequestManager adds it.
public static class CustomKey
{
	/// <summary>
	/// Same value as ResponseKey.CustomResponse, so an event's data can hold only one of the two
	/// codes under this key.
	/// </summary>
	public const int CustomRequest = (int)ParamKeyBasic.EventCode;
}
