// Stand-in for the maker's device toolkit (ZentevoSmpTools), which can't be had: special
// folders from the desktop, and the phone's SMS service, a device that is not rebuilt here.
using System;

namespace Zentevo.WindowsCE.IO
{
	public enum SpecialFolderType
	{
		Personal,
		Windows
	}

	public class SpecialFolder
	{
		public static string GetPath(SpecialFolderType type)
		{
			return Environment.GetFolderPath(type == SpecialFolderType.Personal
				? Environment.SpecialFolder.Personal
				: Environment.SpecialFolder.Windows);
		}
	}
}

namespace Zentevo.WindowsCE.Telephony
{
	public enum AddressType
	{
		Unknown,
		International,
		National,
		NetworkSpecific,
		Subscriber,
		Alphanumeric,
		Abbreviated
	}

	public class Sms
	{
		/// <summary>
		/// Sends nothing: writes one line with type, number and text to standard output.
		/// </summary>
		public static void SimpleSend(AddressType type, string number, string text)
		{
			Console.WriteLine("SMS ({0}) {1}: {2}", type, number, text);
		}
	}
}
