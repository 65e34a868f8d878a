// Stand-in for 2D Toolkit's sprites (tk2dSprite, tk2dTiledSprite, tk2dSpriteCollectionData, tk2dSpriteDefinition): a sprite is
// a name in its collection with a colour; the art is not here, so nothing is drawn and a sprite has no size.
using UnityEngine;

[System.Serializable]
public class tk2dSpriteDefinition {
	public string name = "";
}

[RequireComponent(typeof(Renderer))]	// its mesh renderer, whose material the scripts tint
public class tk2dSprite : MonoBehaviour {
	public Color color = Color.white;
	[SerializeField] tk2dSpriteDefinition current = new tk2dSpriteDefinition();

	public tk2dSpriteDefinition CurrentSprite { get { return current; } }
	public tk2dSpriteDefinition GetCurrentSpriteDef() { return current; }
	/// <summary>
	/// Takes any name; 2D Toolkit's refuses names not in the collection.
	/// </summary>
	public void SetSprite(string name) { current = new tk2dSpriteDefinition { name = name }; }
	public Bounds GetUntrimmedBounds() { return new Bounds(Vector3.zero, Vector3.zero); }
}

public class tk2dTiledSprite : MonoBehaviour {
	public Vector2 dimensions = new Vector2(50, 50);
}

public class tk2dSpriteCollectionData : MonoBehaviour {
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
	public tk2dSpriteCollectionData inst { get { return this; } }
}
