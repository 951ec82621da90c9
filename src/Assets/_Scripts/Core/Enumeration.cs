public static class Enumeration
{
	// indexes of HandleEndingButtons' buttons
	public enum EndingButtons
	{
		ContinueButton
	}
}
