// Stand-in for 2D Toolkit's sprites: nothing is drawn; a sprite only keeps the tint and scale the
// game sets and tweens. Public fields, so Instantiate copies them.
using UnityEngine;

public class tk2dSprite : MonoBehaviour {
	public Color color = Color.white;
	public Vector3 scale = new Vector3(1, 1, 1);
}

/// <summary>A sprite showing only the part up to clipTopRight (fractions of its width and height).</summary>
public class tk2dClippedSprite : tk2dSprite {
	public Vector2 clipTopRight = new Vector2(1, 1);
}
