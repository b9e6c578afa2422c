/*
 * Defines the product file types, Prefab 1 and Video 2, plus an attribute that carries a texture
 * name.
 */
using System;

public enum ProductType
{
    Prefab = 1,
    Video = 2,
}
    
public class ProductTypeAttribute : Attribute
{
	private string mTextureName;

	public ProductTypeAttribute(string textureName)
	{
		this.mTextureName = textureName;
	}

	public string TextureName
	{
		get
		{
			return mTextureName;
		}
	}
}
