/// <summary>
/// minitialize sets the shared Native.isInitialized flag on its first call and returns 0, and
/// mterminate only returns 0.
/// </summary>
public class ManagedWrapper
{
	public static int minitialize()
	{
		if (Native.isInitialized)
		{
			return 0;
		}
		int i = 0;
		try
		{
			Native.isInitialized = true;
		}
		catch (System.Exception)
		{
			i = 1;
		}

		return i;
	}

	public static int mterminate()
	{
		return 0;
	}
}
