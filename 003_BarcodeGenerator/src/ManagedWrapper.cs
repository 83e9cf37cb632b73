public class ManagedWrapper
{
	public static int minitialize()
	{
		// Repeated calls return 0 once the flag is set, so initialization runs at most once per
		// process.
		if (Module1.isInitialized)
		{
			return 0;
		}
		int i = 0;
		try
		{
			Module1.isInitialized = true;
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
