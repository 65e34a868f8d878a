using UnityEngine;

// Shortcuts to change the colour, or only the alpha, of 2D Toolkit sprites and text meshes
public static class tk2dExtender
{
	public static void SetSpriteAlpha(this tk2dSprite sprite, float alpha)
	{
		Color colour = sprite.color;
		colour.a = alpha;
		sprite.color = colour;
	}

	public static void SetSpriteColour(this tk2dSprite sprite, Color colour)
	{
		sprite.color = colour;
	}

	public static void SetTextMeshAlpha(this tk2dTextMesh textMesh, float alpha)
	{
		Color colour = textMesh.color;
		colour.a = alpha;
		textMesh.color = colour;
	}

	public static void SetTextMeshColour(this tk2dTextMesh textMesh, Color colour)
	{
		textMesh.color = colour;
	}
}
