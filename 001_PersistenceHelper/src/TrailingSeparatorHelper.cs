/// <summary>
/// Adds or removes a single trailing backslash on a path, and null or empty paths come back
/// unchanged.
/// </summary>
internal class TrailingSeparatorHelper
{
	public static string EnsureTrailingBackslash(string path)
	{
		while (!string.IsNullOrEmpty(path) && !path.EndsWith(@"\"))
		{
			path += @"\";
		}
		return path;
	}

	public static string RemoveTrailingBackslash(string path)
	{
		if (!string.IsNullOrEmpty(path) && path.EndsWith(@"\"))
		{
			path = path.Substring(0, path.Length - 1);
		}
		return path;
	}
}
