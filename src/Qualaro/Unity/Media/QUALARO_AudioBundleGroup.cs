/*
 * Holds a key and a bundle path that are fixed at construction, plus a list of file keys that
 * callers fill through the returned list itself.
 */
using System.Collections.Generic;

namespace Qualaro.Unity.Media
{
public class QUALARO_AudioBundleGroup
{
	private string _key = string.Empty;
	public string key {
		get { return _key; }
	}

	private string _bundlePath = string.Empty;
	public string bundlePath {
		get { return _bundlePath; }
	}

	private List<string> _fileKeys = new List<string>();
	public List<string> fileKeys {
		get { return _fileKeys; }
	}

	public QUALARO_AudioBundleGroup(string key, string bundlePath)
	{
		_key = key;
		_bundlePath = bundlePath;
	}
}
}
