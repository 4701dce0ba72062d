/*
 * Static helpers that load assets from a Resources folder by path. Each returns the loaded asset
 * cast to the wanted type, except CreateObject, which returns an instantiated copy.
 */
using UnityEngine;

public class GameObjectFactory 
{
    public static GameObject CreateObject(string path, string theName = null)
	{
		Object obj = Resources.Load(path);
		return Object.Instantiate(obj) as GameObject;
	}

	public static GameObject GetObject(string path)
	{
		return Resources.Load(path, typeof(GameObject)) as GameObject;
	}

	public static Texture2D GetTexture(string path)
	{
		return Resources.Load(path) as Texture2D;
	}

	public static Material GetMaterial(string path)
	{
		return Resources.Load(path) as Material;
	}
}
