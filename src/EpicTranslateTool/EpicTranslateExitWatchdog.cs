/*
 * An empty component type with no fields or behaviour.
 */
using UnityEngine;

namespace EpicTranslateTool
{
	public class EpicTranslateExitWatchdog : MonoBehaviour 
	{
	}
}
