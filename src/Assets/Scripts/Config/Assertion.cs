using System;

public class Assertion
{
    // Stops the caller with the message when the condition does not hold.
    public static void Assert(bool condition, string message)
    {
        if (!condition)
        {
            throw new Exception("Assertion failed: " + message);
        }
    }
}
