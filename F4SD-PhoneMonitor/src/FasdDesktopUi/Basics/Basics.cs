/*
 * Declares a delegate type that receives one reply string.
 */
using LORDALIX.Logging;

namespace FasdDesktopUi.Basics
{
	public delegate void DelegateMessage(string Reply);

}
