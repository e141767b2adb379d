/*
 * An empty MonoBehaviour component with no fields or behaviour.
 */
using UnityEngine;

using Soomla.Store;

namespace ValroVio
{
	public class AccessoryButton : MonoBehaviour 
	{
	}
}
