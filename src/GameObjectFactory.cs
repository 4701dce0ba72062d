using UnityEngine;

public class GameObjectFactory 
{
    /// <summary>
    /// Loads and instantiates the resource at path; theName is not used.
    /// </summary>
    public static GameObject CreateObject(string path, string theName = null)
	{
		Object obj = Resources.Load(path);
		GameObject gameObject = Object.Instantiate(obj) as GameObject;
		return gameObject;
	}

	/// <summary>
	/// Returns the loaded asset itself, not an instance, or null when the path does not hold a
	/// GameObject.
	/// </summary>
	public static GameObject GetObject(string path)
	{
		GameObject gameObject = Resources.Load(path, typeof(GameObject)) as GameObject;
		return gameObject;
	}

	public static Texture2D GetTexture(string path)
	{
		Texture2D texture = Resources.Load(path) as Texture2D;
		return texture;
	}

	public static Material GetMaterial(string path)
	{
		Material material = Resources.Load(path) as Material;
		return material;
	}
}
