// Stand-in for the maker's licence service (ZentevoSmpTools), which can't be had. It always
// refuses: no licence is found and nothing is unlocked, so the program stays the trial version.
using System.Windows.Forms;

namespace Zentevo.WindowsMobile.Cryptography
{
	public class LicenseCe
	{
		public static void Initialize(string product, Form form)
		{
		}
	}
}
