namespace Zentevo.Text
{
	/// <summary>
	/// String helpers for the Zentevo libraries.
	/// </summary>
	public class StringUtility
	{
		/// <summary>
		/// True for null or an empty string.
		/// </summary>
		public static bool IsNullOrEmpty(string text)
		{
			return string.IsNullOrEmpty(text);
		}
	}
}
