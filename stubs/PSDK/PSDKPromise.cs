// Stand-in for the publishing SDK's promise: the result of an ad or other SDK request.
using System;

/// <summary>
/// Resolved once with a bool result; callbacks added before run at the resolve, callbacks added
/// after run at once.
/// </summary>
public class PSDKPromise
{
	bool isResolved;
	bool result;
	Action<bool> callbacks = delegate { };

	public void Resolve(bool value)
	{
		if (isResolved)
		{
			return;
		}
		isResolved = true;
		result = value;
		callbacks(value);
		callbacks = delegate { };
	}

	public PSDKPromise Then(Action<bool> callback)
	{
		if (isResolved)
		{
			callback(result);
		}
		else
		{
			callbacks += callback;
		}
		return this;
	}

	public void Done(Action<bool> callback)
	{
		Then(callback);
	}
}
