/*
 * Generic shortcut that makes a new T and hands it to the non-generic AddModule.
 */
using Qualaro.Unity.Native.Module;

namespace Qualaro.Unity.Native
{
	public partial class QUALARO_NativeLink
	{
		public static void AddModule<T>(string nativeClassname = "", string package = "") where T : QUALARO_LinkModule, new()
		{
			AddModule(new T(), nativeClassname, package);
		}
	}
}
