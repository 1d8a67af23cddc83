/*
 * Declares a delegate type for methods taking no arguments and returning nothing.
 */
namespace TELRELIN.Tasks.Base
{
	public delegate void Indelegate();
}
