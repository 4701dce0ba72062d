public class PathFinder 
{
	public static string Combine(string path1, string path2)
	{
		// Joins with '/', the separator Resources paths use, so "Prefabs/Effects" and "X" give
		// "Prefabs/Effects/X".
		return path1 + System.IO.Path.AltDirectorySeparatorChar + path2;
	}

    /// <summary>
    /// Each For method prefixes a fixed folder under Resources, e.g. "Interact FX" becomes
    /// "Prefabs/Particles/Interact FX".
    /// </summary>
    public static string ForParticlePrefab(string thePath)
	{
		string newPath = "Prefabs/Particles";
		return Combine(newPath, thePath);
	}

	public static string ForEffectPrefab(string thePath)
	{
		string newPath = "Prefabs/Effects";
		return Combine(newPath, thePath);
	}

	public static string ForCatPrefab(string thePath)
	{
		string newPath = "Prefabs/Cats";
		return Combine(newPath, thePath);
	}

    public static string ForObjectPrefab(string thePath)
	{
        string newPath = "Prefabs/Objects";
        return Combine(newPath, thePath);
    }
}
