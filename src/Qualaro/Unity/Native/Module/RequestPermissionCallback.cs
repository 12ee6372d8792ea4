/*
 * Callback receiving a requested permission and its result as integer codes.
 */
using UnityEngine;

namespace Qualaro.Unity.Native.Module
{
	public delegate void RequestPermissionCallback (int permission, int result);
}
