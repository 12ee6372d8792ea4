namespace Qualaro.Utils {
	public static class QUALARO_StringUtil {
		/// <summary>Compares dotted version numbers: -1 when a is lower, 0 when equal, 1 when higher.</summary>
		public static int CompareVersion(string a, string b) {
			string[] pa = a.Split('.');
			string[] pb = b.Split('.');
			for (int i = 0; i < pa.Length || i < pb.Length; i++) {
				int na = i < pa.Length ? int.Parse(pa[i]) : 0;
				int nb = i < pb.Length ? int.Parse(pb[i]) : 0;
				if (na != nb) {
					return na < nb ? -1 : 1;
				}
			}
			return 0;
		}

		/// <summary>The folder part of a path, with its trailing '/'.</summary>
		public static string DeleteFilenameInPath(string path) {
			return path.Substring(0, path.LastIndexOf('/') + 1);
		}
	}
}
