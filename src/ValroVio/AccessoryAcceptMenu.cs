/*
 * Declares an empty ScreenController subclass with no members of its own.
 */
using UnityEngine;

namespace ValroVio
{
	public class AccessoryAcceptMenu : ScreenController
	{
	}
}
