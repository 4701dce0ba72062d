/// <summary>
/// Builds Resources paths by joining a folder from Constants.Folders to a name with a forward
/// slash. For example, ForCatPrefab("Tabby") gives the cats folder name, then a slash, then Tabby.
/// </summary>
public class PathFinder 
{
	public static string Combine(string path1, string path2)
	{
		return path1 + System.IO.Path.AltDirectorySeparatorChar + path2;
	}

    public static string ForParticlePrefab(string thePath)
	{
		return Combine(Constants.Folders.Particles, thePath);
	}

	public static string ForEffectPrefab(string thePath)
	{
		return Combine(Constants.Folders.Effects, thePath);
	}

	public static string ForCatPrefab(string thePath)
	{
		return Combine(Constants.Folders.Cats, thePath);
	}

    public static string ForObjectPrefab(string thePath)
	{
        return Combine(Constants.Folders.Objects, thePath);
    }
}
