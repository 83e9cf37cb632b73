/*
 * Keeps a once-only initialization flag on Native: minitialize sets Native.isInitialized and
 * returns 0, returns 0 at once if the flag is already set, and returns 1 if setting it throws;
 * mterminate returns its result code without touching the flag.
 */
using System;

public class ManagedWrapper
{
    public static int minitialize()
    {
        // Prevents multiple initializations
        if (Native.isInitialized == true)
            return 0;
        
        int result = 0;

        try
        {
            // set the module as initialized
            Native.isInitialized = true;
        }
        catch (Exception)
        {
            result = 1;
        }
        
        return result;
    }

    public static int mterminate()
    {
        int result = 0;

        try
        {
        }
        catch (Exception)
        {
            result = 1;
        }

        return result;
    }
}
